/*
 * Row type for a purchase point; it unpacks its flat items array into gift entries once and uses
 * the first gift to classify the package.
 */
using System.Collections.Generic;

/// <summary>
/// 计费点表。price 单位为分（钻石计价的行为钻石 ×100）。
/// </summary>
public class ConfigPurchaseData : ConfigBase
{
    public class GiftData
    {
        public int base_id;     // 物品或角色 id
        public int num;
    }

    public int id;
    public string name;
    public string desc;
    public int price;
    public int init_price;          // 0 不显示原价
    public int price_type;          // 1 人民币，PurchaseType.Diamond 钻石
    public int quota;               // 1 终身一次，2 最多 quota_num 次
    public int quota_num;
    public int shop_type;           // 商店页签 1 体力，2 金币，3 钻石；4 关卡内商店
    public string app_product_id;   // "1".."50"
    public string product_id;
    public string message;
    public string phone_number;
    public int[] items;             // 赠品 [id, 数量, id, 数量 ...]

    /// <summary>
    /// Built on the first GetGiftItems call and reused after that, so every call returns the same
    /// list.
    /// </summary>
    private List<GiftData> m_gifts;

    public List<GiftData> GetGiftItems()
    {
        // Fewer than two entries means no gifts, and the first-item helpers then return 0.
        if (items == null || items.Length < 2)
            return null;
        if (m_gifts == null)
        {
            m_gifts = new List<GiftData>();
            for (int i = 0; i + 1 < items.Length; i += 2)
                m_gifts.Add(new GiftData { base_id = items[i], num = items[i + 1] });
        }
        return m_gifts;
    }

    public int GetFirstItemId()
    {
        List<GiftData> gifts = GetGiftItems();
        // gifts[0] always exists here, because the null check in GetGiftItems rules out arrays
        // shorter than two.
        return gifts != null ? gifts[0].base_id : 0;
    }

    public int GetFirstItemNum()
    {
        List<GiftData> gifts = GetGiftItems();
        return gifts != null ? gifts[0].num : 0;
    }

    /// <summary>
    /// 礼包类别："normal_gift" 为物品礼包，首个赠品是角色时为 "player_gift"。
    /// </summary>
    public string GetItemIdToString()
    {
        // An id that is not in the character table, including the 0 returned for no gifts, yields
        // "normal_gift" unless a character row has that id.
        return ConfigPlayerDataMgr.IsPlayer(GetFirstItemId()) ? "player_gift" : "normal_gift";
    }
}
