
/// <summary>
/// Steps of the splash screen fade.
/// </summary>
public enum FadeStatus
{
    None,
    FadeIn,
    FadeWaiting,
    FadeOut,
}
