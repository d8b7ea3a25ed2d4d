/// <summary>
/// ConfigPurchaseData.quota 的取值。
/// </summary>
public enum PurchaseQuotaType
{
    eType_LifeNoLimit = 3,
}
