/*
 * Keeps the player's save as static state. Init loads each record through DataMgr once; after
 * that, getters read the in-memory lists, and every setter writes the whole ListData back at once
 * and raises the matching GameAction event where there is one. Each list holds at most one entry
 * per id, because every setter looks the entry up first and adds one only when it is missing.
 * Daily tasks are re-rolled lazily by RefleshTasks, which each task getter and counter calls
 * first, so a day change is noticed on the next access. The leaderboard list lives in memory only
 * and is never saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家存档的静态入口：存档记录、物品数量（1 钻石，2 金币，3 体力）、角色等级、关卡星数、
/// 礼包与计费记录、每日任务、排行榜缓存。所有修改立即存档。
/// </summary>
public static class GameData
{
    /// <summary>
    /// 列表类存档（物品、角色、道具强化、关卡星数、计费、礼包、今日任务）。
    /// </summary>
    public class ListData : Data
    {
        public override string Key() { return "Player_ListDataFlag"; }

        public List<ItemData> items = new List<ItemData>();
        public List<PlayerData> players = new List<PlayerData>();
        public List<PropStrengthenData> props = new List<PropStrengthenData>();
        public List<DungeonSubData> dungeons = new List<DungeonSubData>();
        public List<PurchaseData> purchases = new List<PurchaseData>();
        public List<GiftBagData> giftBags = new List<GiftBagData>();
        public List<TaskItemData> tasks = new List<TaskItemData>();

        /// <summary>
        /// Writes the whole record, so saving after one change also stores any other list edits
        /// made since the last save.
        /// </summary>
        public void Save()
        {
            DataMgr.SetData<ListData>(this);
        }
    }

    // 每天的任务数
    private const int TaskCount = 3;

    public static GlobalData globalData;
    public static SignData signData;
    public static TaskData taskData;
    public static DungeonData dungeonData;
    public static ResultData resultData;
    public static ShopData shopData;
    public static GuideData guideData;

    /// <summary>
    /// Starts as an empty record so reads before Init return zeros instead of throwing; Init
    /// replaces it with the loaded record.
    /// </summary>
    private static ListData s_lists = new ListData();
    private static List<RankInfo> s_rankDatas = new List<RankInfo>();
    private static System.Random s_random = new System.Random();

    /// <summary>
    /// 由读入的存档建立数据；新存档给第一个角色和满体力。
    /// </summary>
    public static void Init()
    {
        // A save counts as new when GlobalData's key is absent; only then are the starting role,
        // full stamina and first guide step applied.
        bool fresh = !PlayerPrefs.HasKey(new GlobalData().Key());
        globalData = DataMgr.GetData<GlobalData>();
        signData = DataMgr.GetData<SignData>();
        taskData = DataMgr.GetData<TaskData>();
        dungeonData = DataMgr.GetData<DungeonData>();
        resultData = DataMgr.GetData<ResultData>();
        shopData = DataMgr.GetData<ShopData>();
        guideData = DataMgr.GetData<GuideData>();
        s_lists = DataMgr.GetData<ListData>();
        // The rank cache is emptied on every Init and refilled only by SetRankDatas.
        s_rankDatas = new List<RankInfo>();

        if (fresh)
        {
            List<ConfigPlayerData> players = ConfigPlayerDataMgr.PlayerLists;
            // The level check keeps a level that the list record already holds even when
            // GlobalData's key was missing.
            if (players.Count > 0 && GetPlayerLevel(players[0].id) <= 0)
                SetPlayerLevel(players[0].id, 1);
            if (players.Count > 0)
                globalData.m_curPlayerId = players[0].id;
            // Stamina is written straight to the list entry here, not through globalData.tili, and
            // lastAddTiliTime is stamped with the current time.
            SetItemNum(3, ConfigConstantDataMgr.GetInt("tili_max"));
            globalData.lastAddTiliTime = MainFrameTopWindow.GetNowSeconds();
            // A new player starts at the first step of the newbie guide.
            guideData.guide_id = ConfigGuideDataMgr.GetFirstGuide().id;
        }
        // Runs on every load, so a save from an earlier day gets new tasks at startup, provided
        // the Clock singleton already exists.
        RefleshTasks();
    }

    #region 物品

    public static int GetItemNum(int id)
    {
        ItemData data = s_lists.items.Find(d => d.id == id);
        // An id with no entry reads as 0.
        return data != null ? data.num : 0;
    }

    public static void SetItemNum(int id, int num)
    {
        ItemData data = s_lists.items.Find(d => d.id == id);
        if (data == null)
        {
            data = new ItemData(id, 0);
            s_lists.items.Add(data);
        }
        data.num = num;
        s_lists.Save();
        // The event receives the new total, not the change.
        if (GameAction.itemChangeAction != null)
            GameAction.itemChangeAction(id, num);
    }

    // 体力（3）经 globalData.tili 加，以便重启恢复计时并通知体力变化
    public static void AddItem(int id, int num)
    {
        // Because num is added, a negative num spends. Before Init, globalData is null and stamina
        // falls back to the list entry.
        if (id == 3 && globalData != null)
            globalData.tili = globalData.tili + num;
        else
            SetItemNum(id, GetItemNum(id) + num);
    }

    /// <summary>
    /// Setting diamond or gold replaces the total and saves; use AddItem for a change relative to
    /// the current total.
    /// </summary>
    public static int diamond
    {
        get { return GetItemNum(ConfigItemData.INT_ID_DIAMOND); }
        set { SetItemNum(ConfigItemData.INT_ID_DIAMOND, value); }
    }

    public static int gold
    {
        get { return GetItemNum(ConfigItemData.INT_ID_GOLD); }
        set { SetItemNum(ConfigItemData.INT_ID_GOLD, value); }
    }

    // 只记每日任务的消耗量，余额由调用方自己扣
    public static void AddSpeedDiamond(int n)
    {
        AddTaskNum("use_diamond", n, false, 0);
    }

    public static void AddSpeedGold(int n)
    {
        AddTaskNum("use_gold", n, false, 0);
    }

    #endregion

    #region 角色与强化

    public static int GetPlayerLevel(int playerId)
    {
        PlayerData data = s_lists.players.Find(d => d.id == playerId);
        return data != null ? data.level : 0;
    }

    public static void SetPlayerLevel(int playerId, int level)
    {
        PlayerData data = s_lists.players.Find(d => d.id == playerId);
        if (data == null)
        {
            data = new PlayerData(playerId, 0);
            s_lists.players.Add(data);
        }
        data.level = level;
        s_lists.Save();
        // Only role levels and item counts raise change events; prop strengthening and level stars
        // save silently.
        if (GameAction.playerChangeAction != null)
            GameAction.playerChangeAction(playerId, level);
    }

    // 道具强化等级，没强化过为 0
    public static int GetPropStrengthenData(int propId)
    {
        PropStrengthenData data = s_lists.props.Find(d => d.prop_id == propId);
        return data != null ? data.prop_lv : 0;
    }

    public static void SetPropStrengthenData(int propId, int level)
    {
        PropStrengthenData data = s_lists.props.Find(d => d.prop_id == propId);
        if (data == null)
        {
            data = new PropStrengthenData(propId, 0);
            s_lists.props.Add(data);
        }
        data.prop_lv = level;
        s_lists.Save();
    }

    #endregion

    #region 关卡

    public static int GetDungeonStar(int dungeonId)
    {
        DungeonSubData data = s_lists.dungeons.Find(d => d.dung_id == dungeonId);
        return data != null ? data.dung_st : 0;
    }

    public static void SetDungeonStar(int dungeonId, int star)
    {
        DungeonSubData data = s_lists.dungeons.Find(d => d.dung_id == dungeonId);
        if (data == null)
        {
            data = new DungeonSubData(dungeonId, 0);
            s_lists.dungeons.Add(data);
        }
        data.dung_st = star;
        s_lists.Save();
    }

    public static int GetAllDungeonStar()
    {
        // Sums only stored entries; levels never played have no entry and add nothing.
        int sum = 0;
        foreach (DungeonSubData data in s_lists.dungeons)
            sum += data.dung_st;
        return sum;
    }

    /// <summary>
    /// min 为第一关，max 为已开启的最高一关（按 id 顺序第一个没过的关；全过则为最后一关）。
    /// 关卡 id = 章节*1000 + 关，都是地图上的节点。
    /// </summary>
    public static void GetDungeonMinMax(out int min, out int max)
    {
        // Example: rows 1001, 1002, 1003 with stars only on 1001 give min 1001 and max 1002. With
        // stars on all three, max stays 1003. An empty table leaves both at 0.
        List<int> ids = new List<int>();
        foreach (ConfigDungeonData data in ConfigManager.Rows<ConfigDungeonData>())
            ids.Add(data.id);
        ids.Sort();
        min = 0;
        max = 0;
        if (ids.Count == 0)
            return;
        min = ids[0];
        max = ids[ids.Count - 1];
        foreach (int id in ids)
        {
            // The scan stops at the first id without stars, even if later ids have some.
            if (GetDungeonStar(id) <= 0)
            {
                max = id;
                break;
            }
        }
    }

    #endregion

    #region 礼包与计费

    public static GiftBagData GetGiftBagDataById(string key)
    {
        return s_lists.giftBags.Find(d => d.giftBagId == key);
    }

    /// <summary>
    /// Shared by the three gift bag setters so each key gets exactly one entry.
    /// </summary>
    private static GiftBagData GetOrAddGiftBag(string key)
    {
        GiftBagData data = GetGiftBagDataById(key);
        if (data == null)
        {
            data = new GiftBagData(key, 0, 0, 0);
            s_lists.giftBags.Add(data);
        }
        return data;
    }

    public static void SetGiftBagData(string key, int openTimes)
    {
        GetOrAddGiftBag(key).open_times = openTimes;
        s_lists.Save();
    }

    /// <summary>
    /// Unlike the two-argument overload, this one also overwrites open_timestamp; neither touches
    /// buy_num.
    /// </summary>
    public static void SetGiftBagData(string key, int openTimestamp, int openTimes)
    {
        GiftBagData data = GetOrAddGiftBag(key);
        data.open_timestamp = openTimestamp;
        data.open_times = openTimes;
        s_lists.Save();
    }

    public static void SetGiftBagDataBuyNum(string key, int buyNum)
    {
        GetOrAddGiftBag(key).buy_num = buyNum;
        s_lists.Save();
    }

    public static PurchaseData GetPurchaseDataById(int purchaseId)
    {
        return s_lists.purchases.Find(d => d.purchase_id == purchaseId);
    }

    public static void SetPurchaseData(int purchaseId, int buyNum)
    {
        PurchaseData data = GetPurchaseDataById(purchaseId);
        if (data == null)
        {
            data = new PurchaseData(purchaseId, 0, 0);
            s_lists.purchases.Add(data);
        }
        data.buy_num = buyNum;
        s_lists.Save();
    }

    /// <summary>
    /// Same create-if-missing pattern as the overload above; this one also overwrites
    /// buy_timestamp.
    /// </summary>
    public static void SetPurchaseData(int purchaseId, int buyTimestamp, int buyNum)
    {
        PurchaseData data = GetPurchaseDataById(purchaseId);
        if (data == null)
        {
            data = new PurchaseData(purchaseId, 0, 0);
            s_lists.purchases.Add(data);
        }
        data.buy_timestamp = buyTimestamp;
        data.buy_num = buyNum;
        s_lists.Save();
    }

    #endregion

    #region 每日任务与跑酷统计

    public static int GetTaskNum()
    {
        // Refreshing first means the count reflects today's tasks; it is TaskCount, or fewer if
        // the quest table has fewer rows.
        RefleshTasks();
        return s_lists.tasks.Count;
    }

    public static TaskItemData GetTask(int index)
    {
        RefleshTasks();
        // Any index outside the current list returns null rather than throwing.
        if (index < 0 || index >= s_lists.tasks.Count)
            return null;
        return s_lists.tasks[index];
    }

    public static void AddGameTimeOnce()
    {
        AddTaskNum("fly_times", 1, false, 0);
    }

    public static void RefleshScore(int score)
    {
        AddTaskNum("challenge_score", score, true, 0);
    }

    // 只记任务，金币由结算界面自己加
    public static void RefleshCoins(int coins)
    {
        AddTaskNum("get_coins", coins, false, 0);
        // One run's coins feed both a running-total task and a best-single-run task.
        AddTaskNum("per_get_coins", coins, true, 0);
    }

    public static void AddJump(int n)
    {
        AddTaskNum("jump_times", n, false, 0);
    }

    public static void AddRoll(int n)
    {
        AddTaskNum("ski_times", n, false, 0);
    }

    // 发放本局拾取的物品并计入拾取任务
    public static void PickUpItem(List<ItemData> items)
    {
        if (items == null)
            return;
        foreach (ItemData item in items)
        {
            AddItem(item.id, item.num);
            // The save is credited first, then only pick-up tasks whose first argument is this
            // item's id are advanced.
            AddTaskNum("pick_up_item", item.num, false, item.id);
            AddTaskNum("per_pick_up_item", item.num, true, item.id);
        }
    }

    /// <summary>
    /// 今日任务里触发条件为 trigger 的任务：累计型加 n，取最高型取较大值（同 TaskItemData.GetTemporaryNum）。
    /// itemId 非 0 时只算参数第一项为该物品的任务。
    /// </summary>
    private static void AddTaskNum(string trigger, int n, bool best, int itemId)
    {
        RefleshTasks();
        bool changed = false;
        foreach (TaskItemData task in s_lists.tasks)
        {
            ConfigDailyQuestData quest = ConfigDailyQuestDataMgr.Get(task.id);
            if (quest == null || quest.trigger != trigger)
                continue;
            // With itemId 0, every quest with a matching trigger counts, including pick-up quests
            // for any item.
            if (itemId != 0 && (quest.trigger_args_list == null || quest.trigger_args_list.Count == 0 || quest.trigger_args_list[0] != itemId))
                continue;
            // Example with task.num 5: a cumulative gain of 3 gives 8; a best-type value of 3
            // keeps 5, and a best-type value of 7 gives 7.
            task.num = best ? Math.Max(task.num, n) : task.num + n;
            changed = true;
        }
        // Saves and notifies only when at least one task matched.
        if (changed)
        {
            s_lists.Save();
            if (GameAction.taskChangeAction != null)
                GameAction.taskChangeAction();
        }
    }

    /// <summary>
    /// 跨天（或从没选过）时从每日任务表随机选出今天的任务，并清掉当天的积分倍数加成。
    /// 目标数为 trigger_args_list 的最后一项（拾取类为 [物品id, 数量]，其它为 [数量]）。
    /// </summary>
    private static void RefleshTasks()
    {
        // Without taskData or a Clock, the loaded tasks are kept unchanged.
        if (taskData == null || Singleton<Clock>.Instance == null)
            return;
        // A timestamp of 0 means tasks were never picked, so they are always rolled.
        if (taskData.Reflesh_Task_TimeStamp != 0 && GameMgr.DiffDay(taskData.Reflesh_Task_TimeStamp) == 0)
            return;
        // Works on a copy so that removing picked rows leaves the config table intact.
        List<ConfigDailyQuestData> quests = new List<ConfigDailyQuestData>(ConfigManager.Rows<ConfigDailyQuestData>());
        s_lists.tasks.Clear();
        while (quests.Count > 0 && s_lists.tasks.Count < TaskCount)
        {
            // Each pick is removed from the pool, so the day's tasks are always distinct quests.
            ConfigDailyQuestData quest = quests[s_random.Next(quests.Count)];
            quests.Remove(quest);
            int max = 1;
            List<int> args = quest.trigger_args_list;
            bool pickUp = quest.trigger == "pick_up_item" || quest.trigger == "per_pick_up_item";
            // Example: pick-up args [itemId, 20] give a target of 20 and args [50] give 50; a
            // pick-up quest with only [itemId] keeps the target at 1 instead of taking the id.
            if (args != null && args.Count > (pickUp ? 1 : 0))
                max = args[args.Count - 1];
            s_lists.tasks.Add(new TaskItemData(quest.id, 0, max, 0));
        }
        s_lists.Save();
        // The scoring-multiple flag is cleared once per new day, together with the task roll.
        if (taskData.HaveAddScoringMultiple != 0)
            taskData.HaveAddScoringMultiple = 0;
        taskData.Reflesh_Task_TimeStamp = (int)Singleton<Clock>.Instance.seconds;
        if (GameAction.taskChangeAction != null)
            GameAction.taskChangeAction();
    }

    #endregion

    #region 排行榜

    public static List<RankInfo> GetRankDatas()
    {
        return s_rankDatas;
    }

    // 服务器返回的排行榜（GetRankInfo / SendScore 的回应）
    public static void SetRankDatas(List<RankInfo> datas)
    {
        // A null reply becomes an empty list, so GetRankDatas never returns null.
        s_rankDatas = datas != null ? datas : new List<RankInfo>();
    }

    /// <summary>
    /// 结算界面的 5 行：有名次时自己那行尽量放在第 3 行（下标 2），前后各取两行；
    /// 没名次（lastRank 0）时为前两名、一个占位行（画成点）、榜尾两行。
    /// </summary>
    public static List<RankInfo> GetFiveRankDatas(int lastRank, List<RankInfo> all)
    {
        // Sorts a copy by rank so the caller's list keeps its order.
        List<RankInfo> sorted = new List<RankInfo>(all);
        sorted.Sort((a, b) => a.rank.CompareTo(b.rank));
        List<RankInfo> result = new List<RankInfo>();
        if (lastRank == 0)
        {
            // Example with 10 rows: ranks 1 and 2, the placeholder, then rows 9 and 10. With 3
            // rows: 1, 2, the placeholder, then 3; the lower bound of 2 stops the top rows from
            // repeating.
            for (int i = 0; i < 2 && i < sorted.Count; i++)
                result.Add(sorted[i]);
            result.Add(new RankInfo());
            for (int i = Math.Max(2, sorted.Count - 2); i < sorted.Count; i++)
                result.Add(sorted[i]);
            return result;
        }
        // Own row is found by rank, then by this device's id, and falls back to the top of the
        // table.
        int self = sorted.FindIndex(r => r.rank == lastRank);
        if (self < 0)
            self = sorted.FindIndex(r => r.device_id == SystemInfo.deviceUniqueIdentifier);
        if (self < 0)
            self = 0;
        // Example: 10 rows with own index 6 give start min(4, 5) = 4, rows 4 to 8, own row third.
        // Own index 1 gives start 0. Own index 9 gives start 5, own row last. With fewer than 5
        // rows, all rows are returned.
        int start = Math.Max(0, Math.Min(self - 2, sorted.Count - 5));
        for (int i = start; i < sorted.Count && result.Count < 5; i++)
            result.Add(sorted[i]);
        return result;
    }

    // best 比榜上自己的分数高（榜上没有自己时，有分就算高）则需要重新上传
    public static bool BiggerThanLastHighScore(int best, List<RankInfo> all)
    {
        // A score of 0 never counts as higher when this device has no row.
        RankInfo own = all.Find(r => r.device_id == SystemInfo.deviceUniqueIdentifier);
        if (own == null)
            return best > 0;
        return best > own.score;
    }

    #endregion
}
