using UnityEngine;

/// <summary>
/// 声音管理: one object kept across scenes (created on first use); it parents looping sounds.
/// No audio is played here: each sound is logged.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager s_instance;

    /// <summary>
    /// Sound setting: off mutes every sound.
    /// </summary>
    public static bool AudioEnable = true;

    public static SoundManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<SoundManager>();
            }
            return s_instance;
        }
    }

    public static void PlayAudio(string name)
    {
        Play("audio", name);
    }

    public static void PlayVoice(string name)
    {
        Play("voice", name);
    }

    public static void PlayBtnClickSnd()
    {
        Play("audio", "btn_click");
    }

    private static void Play(string kind, string name)
    {
        if (!AudioEnable)
            return;
        Logger.Debug("[sound] {0} {1}", kind, name);
    }
}
