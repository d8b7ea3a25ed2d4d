/// <summary>
/// ConfigPurchaseData.price_type：1 人民币，2 钻石。
/// </summary>
public enum PurchaseType
{
    Diamond = 2,
}
