/// <summary>
/// 代码里直接使用的计费点 id（ConfigPurchaseData.id）。
/// </summary>
public enum PurchaseDataIdType
{
    /// <summary>
    /// Each value is used directly as the purchase table id, so changing a number breaks the match
    /// with its row.
    /// </summary>
    purchase_new_gift_id = 40060101,
    purchase_new_gift_WeChat_id = 40060102,
    purchase_wowa_gift_id = 40060103,
    purchase_package_id = 40060312,
    purchase_skill_gift_first_id = 40060601,
    purchase_skill_gift_second_id = 40060602,
    purchase_big_baby_upgrade_id = 40060801,
    purchase_big_baby_strengthen_id = 40060802,
}
