/*
 * Drives the scene scripts (AutoDestroy, Billboard, DontDestroy, MapFixBg, CityPlayerEffect, FPS)
 * through the engine loop, one script per test, and checks the layer and version helpers. Each
 * test builds its objects and then advances frames with Step or Run. Objects are often built while
 * inactive so that fields are set before the scripts first run. Destroyed objects are detected
 * through the engine's null comparison.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The small scene scripts of the first commit, run by the engine stand-in's frame loop.
public class SceneScriptTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts on a freshly reset loop.
    /// </summary>
    public SceneScriptTests() { EngineLoop.Reset(); }

    [Fact]
    public void AutoDestroyRemovesItsObjectAfterTheDelay()
    {
        var go = new GameObject("fx");
        go.AddComponent<AutoDestroy>().delayTime = 0.5f;
        EngineLoop.Run(20);
        // After 20 frames the 0.5 second delay has not yet passed; after 40 it has.
        Assert.True(go != null);
        EngineLoop.Run(20);
        Assert.True(go == null);
    }

    [Fact]
    public void BillboardTurnsWithTheMainCamera()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        var board = new GameObject("board").AddComponent<Billboard>();
        cam.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineLoop.Step();
        // Compares the y components of the two rotations to three decimal places.
        Assert.Equal(cam.transform.rotation.y, board.transform.rotation.y, 3);
    }

    [Fact]
    public void DontDestroySurvivesALevelLoad()
    {
        var kept = new GameObject("kept");
        kept.AddComponent<DontDestroy>();
        var dropped = new GameObject("dropped");
        Application.LoadLevel("Main");
        // The load takes effect on the next frame, so a Step is needed before checking.
        EngineLoop.Step();
        Assert.True(kept != null);
        Assert.True(dropped == null);
    }

    [Fact]
    public void MapFixBgKeepsTheMapAtItsOffset()
    {
        var map = new GameObject("map");
        map.transform.localPosition = new Vector3(1, 2, 3);
        var bg = new GameObject("bg");
        // The offset is taken when bg becomes active, so target must be set before then.
        bg.SetActive(false);
        bg.transform.localPosition = new Vector3(0, 5, 0);
        bg.AddComponent<MapFixBg>().target = map.transform;
        bg.SetActive(true);
        bg.transform.localPosition = new Vector3(0, 10, 0);
        EngineLoop.Step();
        // The offset is map minus bg, (1,2,3) − (0,5,0) = (1,−3,0); with bg at (0,10,0) the map
        // lands at (1,7,3).
        Assert.Equal(new Vector3(1, 7, 3), map.transform.localPosition);
    }

    [Fact]
    public void CityPlayerEffectShowsOnlyThePlayedEffect()
    {
        var owner = new GameObject("player");
        // Kept inactive so the effect list is in place before the component's activation hides
        // every effect.
        owner.SetActive(false);
        var fx = owner.AddComponent<CityPlayerEffect>();
        var a = new GameObject("a");
        var b = new GameObject("b");
        var particles = new GameObject("p");
        particles.transform.parent = b.transform;
        var ps = particles.AddComponent<ParticleSystem>();
        fx.effects = new List<GameObject> { a, b };
        owner.SetActive(true);
        Assert.False(a.activeSelf);
        Assert.False(b.activeSelf);

        fx.Play(1);
        // Index 5 is outside the two-item list and must leave effect 1 shown.
        fx.Play(5);
        Assert.True(b.activeSelf);
        Assert.True(ps.isPlaying);
        Assert.False(a.activeSelf);
        fx.Stop(1);
        Assert.False(b.activeSelf);
    }

    [Fact]
    public void FpsShowsTheRateOnItsLabel()
    {
        var go = new GameObject("fps");
        // The label must be assigned before activation.
        go.SetActive(false);
        var fps = go.AddComponent<FPS>();
        fps.InfoLabel = go.AddComponent<UILabel>();
        go.SetActive(true);
        EngineLoop.Run(90);
        var m = System.Text.RegularExpressions.Regex.Match(fps.InfoLabel.text, @"^[\d.]+ms ([\d.]+)FPS$");
        // Invariant culture makes the dot parse as the decimal point on any machine locale.
        Assert.InRange(float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 58f, 62f);
    }

    [Fact]
    public void LayerBitMaskSetsOneBitPerLayer()
    {
        Assert.Equal(1 << LayerMask.NameToLayer(LayerDef.UI), LayerDef.BitMask(LayerDef.UI));
        Assert.Equal(1 | (1 << LayerMask.NameToLayer(LayerDef.UI)), LayerDef.BitMask("Default", LayerDef.UI));
        // An unknown name gives layer −1, and C# takes only the low five bits of a shift count, so
        // 1 << −1 becomes 1 << 31.
        Assert.Equal(1 << 31, LayerDef.BitMask("NoSuchLayer"));
        Assert.Equal("1.4.0", GameDef.GetVersion());
    }
}
