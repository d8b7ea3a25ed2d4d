/// <summary>
/// 用作多语言表 id 的文本。
/// </summary>
public enum TextForMatType
{
    TextForMat_GetReward = 17,
}
