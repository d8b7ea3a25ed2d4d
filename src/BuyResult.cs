/// <summary>
/// 购买回调的结果。
/// </summary>
public enum BuyResult
{
    Success,
    Fail,
    Interrupt,
}
