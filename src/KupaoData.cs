/*
 * Holds one run's totals. Play code adds score, coins, distance and picked items through the Add
 * methods, and the results screen reads them back through the GetTotal methods. Buff ratios are
 * applied at the moment a gain is added, so changing a buff mid-run affects only later gains. The
 * globalData multipliers are applied only when a total is read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 当前一局跑酷的数据（分数、金币、距离、拾取物品、跳跃/滑铲次数、buff 倍率）。
/// 跑酷状态进入时 Create()，退出时 Release()，所以不在跑酷中时 Instance 为 null。
/// </summary>
public class KupaoData : Singleton<KupaoData>
{
    /// <summary>
    /// 主角的实时属性。
    /// </summary>
    public class PlayerInfo
    {
        public int id;
        public int level;
        public float hp = 100f;
        public float hpMax = 100f;
        public float hpEx;              // buff 加的额外血量

        private float m_energy;         // 0..100

        public PlayerInfo()
        { }

        public float energy
        {
            // Example: at 95, AddEnergy(10) gives 100 and AddEnergy(-100) gives 0.
            set { m_energy = Mathf.Clamp(value, 0f, 100f); }
            get { return m_energy; }
        }

        public float energyPercent
        {
            get { return m_energy / 100f; }
        }

        public bool energyFull
        {
            get { return m_energy >= 100f; }
        }

        public void AddEnergy(float delta)
        {
            energy = m_energy + delta;
        }
    }

    /// <summary>
    /// buff 倍率，1 为不变。
    /// </summary>
    public class BuffParms
    {
        public float scoreRatio = 1f;
        public float coinsRatio = 1f;
        public float scoreRatio2 = 0f;  // 祝福（26xxx）加在积分倍数上的值
        public float coinsRatio2 = 1f;
        public float scoreRatio3 = 0f;  // 祝福（29xxx）加在积分倍数上的值
        public float hpRatio = 1f;
    }

    public BuffParms buffParms = new BuffParms();
    public PlayerInfo playerInfo = new PlayerInfo();
    public List<ItemData> itemDatas = new List<ItemData>();
    public int numJumps;
    public int numRolls;

    private float m_score;
    private int m_coins;
    private float m_distance;

    public float totalScoreRatio
    {
        get { return buffParms.scoreRatio; }
    }

    public float totalCoinsRatio
    {
        // Example: coinsRatio 2 and coinsRatio2 1.5 give 3.
        get { return buffParms.coinsRatio * buffParms.coinsRatio2; }
    }

    // 加分（乘上当前分数倍率）
    public void AddScore(float score)
    {
        // Kept as a float so fractional ratios add up without rounding each gain.
        m_score += score * totalScoreRatio;
    }

    // 加金币（乘上当前金币倍率）
    public void AddCoins(int coins)
    {
        // Rounded on every call, not on the total. Example: at ratio 1.5, each single coin adds
        // RoundToInt(1.5) = 2.
        m_coins += Mathf.RoundToInt(coins * totalCoinsRatio);
    }

    public void AddDistance(float distance)
    {
        m_distance += distance;
    }

    // 拾取物品
    public void AddItem(int itemId, int num)
    {
        ItemData item = FindItem(itemId);
        if (item == null)
        {
            item = new ItemData(itemId, 0);
            itemDatas.Add(item);
        }
        item.num += num;
    }

    public ItemData FindItem(int itemId)
    {
        return itemDatas.Find(d => d.id == itemId);
    }

    /// <summary>
    /// 本局分数；withMultiple 为 true 时乘上积分倍数（globalData.scoringMultiple 加祝福的加成，同无尽商店和关卡详情所示）。
    /// </summary>
    public int GetTotalScore(bool withMultiple)
    {
        if (withMultiple && GameData.globalData != null)
            return (int)(m_score * (GameData.globalData.scoringMultiple + buffParms.scoreRatio2 + buffParms.scoreRatio3));
        return (int)m_score;
    }

    /// <summary>
    /// 本局金币；withDouble 为 true 时乘上双倍金币（globalData.doublegold_infinite，1 或 2）。
    /// </summary>
    public int GetTotalCoins(bool withDouble)
    {
        if (withDouble && GameData.globalData != null)
            return m_coins * GameData.globalData.doublegold_infinite;
        return m_coins;
    }

    public float GetTotalDistance()
    {
        return m_distance;
    }
}
