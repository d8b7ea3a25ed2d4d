// The build's scenes (no Unity runs here, so no scene files): what each scene holds, registered with the engine
// stand-in, whose Application.LoadLevel builds them. The splash scene is the first scene; its SplashScreen loads
// the game scene. The tests build the game scene with the same code.
using UnityEngine;

public static class Scenes
{
    public const string Splash = "Splash";
    public const string Game = "Game";

    public static void Register()
    {
        Application.RegisterScene(Splash, BuildSplash);
        Application.RegisterScene(Game, BuildGame);
    }

    /// <summary>The logo (StreamingAssets/logo1.png) fading in, held a second and fading out, then the game scene.</summary>
    static void BuildSplash()
    {
        GameObject go = new GameObject("SplashScreen");
        go.SetActive(false);   // the scene's field values are in place before Awake
        SplashScreen splash = go.AddComponent<SplashScreen>();
        splash.showSplash = true;
        splash.fadeSpeed = 1f;
        splash.waitTime = 1f;
        splash.sceneWaitLoad = Game;
        GameObject texture = new GameObject("Texture");
        texture.transform.parent = go.transform;
        splash.splashSprite = texture.AddComponent<UITexture>();
        go.SetActive(true);
    }

    /// <summary>The game scene's objects, named as the Android stand-in addresses them.</summary>
    public static void BuildGame()
    {
        new GameObject("PluginRequest").AddComponent<PluginRequest>();
        new GameObject(AndroidStandIn.ResponseObject).AddComponent<PluginResponse>();
        new GameObject("BusyWindow").AddComponent<BusyWindow>();
        new GameObject("GameMgr").AddComponent<GameMgr>();
    }
}
