using UnityEngine;

/// <summary>
/// 场景助手: the run scene now loaded (the run states set scene on Enter and null it on Exit) and
/// what the run code asks about it.
/// </summary>
public class SceneHelper : Singleton<SceneHelper>
{
    public SceneController scene;
    public SceneController.Types type;
    public bool bossType;
    // half width of the track
    public float trackWidth = 3f;

    /// <summary>
    /// Floor height under pos: the track floor is flat at y = 0.
    /// </summary>
    public float GetFloorHeight(Vector3 pos)
    {
        return 0f;
    }
}
