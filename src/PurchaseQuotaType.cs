/// <summary>
/// ConfigPurchaseData.quota 的取值。
/// </summary>
public enum PurchaseQuotaType
{
    eType_None = 0,
    eType_LifeOnce = 1,
    eType_LifeTimes = 2,
    eType_LifeNoLimit = 3,
}
