/*
 * Defines plain records for items, task items, players, prop strengthening, dungeon stars,
 * purchases and gift bags, plus persistent Data subclasses that each return a fixed Key string. In
 * those subclasses, every property setter except GlobalData.tili stores its backing field and then
 * calls Save. Save hands the whole object to DataMgr.SetData, so each single assignment is written
 * at once. Some setters also fire GameAction callbacks or refresh a window after saving.
 * GlobalData.tili keeps no field of its own and reads and writes item 3 through GameData.
 * TaskItemData.GetTemporaryNum merges saved quest progress with the live counters of the current
 * KupaoData run.
 */
using UnityEngine;
using CodeTitans.JSon;

// 物品数据
public class ItemData
{
	public int id;				// 物品id
	public int num;				// 物品数量

    public ItemData()
    { }
	public ItemData(int _id, int _num)
	{
		id = _id;
		num = _num;
	}
}


// 任务物品数据

public class TaskItemData
{
	public int id;				// 任务物品id
	public int num;				// 任务物品数量
	public int max;				// 任务物品最大数量
	public int getTask;			// 第一条" 0"表示为保存, 第二条" 0"表示未领取（" 1”表示已领取）


	public TaskItemData()
	{}
	public TaskItemData( int _id, int _num, int _max, int _getTask )
	{
		id = _id;
		num = _num;
		max = _max;
		getTask = _getTask;
	}

    /// <summary>
    /// Returns quest progress that includes the run in progress without storing it. Cumulative
    /// triggers add the run's counter to num, while challenge_score and the "per_" triggers keep
    /// whichever is larger. For example, with num 120 and 30 coins this run, get_coins yields 150
    /// but per_get_coins yields 120.
    /// </summary>
    public int GetTemporaryNum()
    {
        // With no KupaoData instance there is no live run to add, so the saved count stands alone.
        if (Singleton<KupaoData>.Instance == null)
            return num;
        // The trigger string of the daily quest config with this id picks the branch, and the
        // comparisons are exact and case-sensitive. A trigger matched by no branch falls through
        // to the saved num at the end.
        ConfigDailyQuestData quest = ConfigDailyQuestDataMgr.Get(id);
        if (quest.trigger.Equals("challenge_score"))
        {
            // This is a best-score rule rather than a sum. With num 500 and a run score of 800 it
            // returns 800, and with a run score of 300 it keeps 500.
            int score = KupaoData.Instance.GetTotalScore(true);
            if (num > score)
            {
                return num;
            }
            else
            {
                return score;
            }
        }
        else if (quest.trigger.Equals("get_coins"))
        {
            int coins = KupaoData.Instance.GetTotalCoins(true);
            return num + coins;
        }
        else if (quest.trigger.Equals("per_get_coins"))
        {
            int coins = KupaoData.Instance.GetTotalCoins(true);
            if (num > coins)
            {
                return num;
            }
            else
            {
                return coins;
            }
        }
        else if (quest.trigger.Equals("jump_times"))
        {
            // Jumps made in the current run are added to the stored jump total.
            return num + KupaoData.Instance.numJumps;
        }
        else if (quest.trigger.Equals("ski_times"))
        {
            return num + KupaoData.Instance.numRolls;
        }
        else if (quest.trigger.Equals("fly_times"))
        {
            // No counter is read here, so the run in progress always counts as exactly one more
            // flight.
            return num + 1;
        }
        else if (quest.trigger.Equals("pick_up_item"))
        {
            // The first trigger argument names the item to look up among the run's collected
            // items. If the run holds none of it, only the saved count is returned.
            ItemData item = KupaoData.Instance.FindItem(quest.trigger_args_list[0]);
            if (item == null)
            {
                return num;
            }
            return num + item.num;
        }
        else if (quest.trigger.Equals("per_pick_up_item"))
        {
            // The per-run variant keeps the larger of the saved best and this run's pickup count
            // instead of summing them.
            ItemData item = KupaoData.Instance.FindItem(quest.trigger_args_list[0]);
            if (item == null)
            {
                return num;
            }
            else
            {
                if (item.num > num)
                {
                    return item.num;
                }
                else
                {
                    return num;
                }
            }
        }
        else if (quest.trigger.Equals("use_gold"))
        {
            // Gold and diamond spending take nothing from the run, so these branches return the
            // saved count unchanged.
            return num;
        }
        else if (quest.trigger.Equals("use_diamond"))
        {
            return num;
        }

        return num;
    }

}

// 玩家数据
public class PlayerData
{
	public int id;				// 玩家id
	public int level;			// 玩家等级

    public PlayerData()
    { }
    public PlayerData(int _id, int _level)
	{
		id = _id;
		level = _level;
	}
}


// 道具强化数据
public class PropStrengthenData
{
    public int prop_id;			// 道具id
    public int prop_lv;			// 道具等级

    public PropStrengthenData()
    { }
    public PropStrengthenData(int _id, int _level)
    {
        prop_id = _id;
        prop_lv = _level;
    }
}

//逐鹿数据
public class DungeonSubData
{
	public int dung_id;
	public int dung_st;

	public DungeonSubData()
	{}
	public DungeonSubData( int id, int star)
	{
		dung_id = id;
		dung_st = star;
	}
}

/// <summary>
/// Sign-in state saved under "Player_SignDayFlag". It holds the last reward timestamp, the day
/// count, the interruption and make-up flags, the fund purchase flag, and one claimed flag for each
/// of days 1–8.
/// </summary>
public class SignData : Data
{
    public override string Key() { return "Player_SignDayFlag"; }
    // 上次领取签到奖励的时间戳
    private int m_login_reward_timestamp = 0;
    // 签到的天数
    private int m_login_reward_day = 0;
    // 是否断签了:(0) 没有, (1) 出现
    private int m_login_interrupt = 0;

    // 是否足足补过签（0）没有足足补签过， （1）已经足足补签过
    private int m_login_first_flag = 0;

    // 是否买过玩家基金
    private int m_buy_player_flag = 0;

    // 是否领取第1天的登录奖励
    private int sign_flag_day1;
    // 是否领取第2天的登录奖励
    private int sign_flag_day2;
    // 是否领取第3天的登录奖励
    private int sign_flag_day3;
    // 是否领取第4天的登录奖励
    private int sign_flag_day4;
    // 是否领取第5天的登录奖励
    private int sign_flag_day5;
    // 是否领取第6天的登录奖励
    private int sign_flag_day6;
    // 是否领取第7天的登录奖励
    private int sign_flag_day7;
    // 是否领取第8天的登录奖励
    private int sign_flag_day8;


    public int Login_Reward_TimeStamp
    {
        set
        {
            m_login_reward_timestamp = value;
            Save();
        }
        get { return m_login_reward_timestamp; }
    }

    public int Login_Reward_Day
    {
        set 
        { 
            m_login_reward_day = value;
            Save();
        }
        get { return m_login_reward_day; }
    }

    public int Login_Interrupt
    {
        set 
        {
            m_login_interrupt = value;
            Save();
        }
        get { return m_login_interrupt; }
    }

    public int Login_First_Flag
    {
        set
        {
            m_login_first_flag = value;
            Save();
        }
        get { return m_login_first_flag;}
    }

    public int Buy_Player_Flag
    {
        set
        {
            m_buy_player_flag = value;
            Save();
        }
        get { return m_buy_player_flag; }
    }

    /// <summary>
    /// A day outside 1–8 changes no flag, but Save still runs and still fires taskChangeAction.
    /// </summary>
    public void SetDayRewardFlag(int day, int flag)
    {
        switch (day)
        {
            case 1:
                sign_flag_day1 = flag;
                break;
            case 2:
                sign_flag_day2 = flag;
                break;
            case 3:
                sign_flag_day3 = flag;
                break;
            case 4:
                sign_flag_day4 = flag;
                break;
            case 5:
                sign_flag_day5 = flag;
                break;
            case 6:
                sign_flag_day6 = flag;
                break;
            case 7:
                sign_flag_day7 = flag;
                break;
            case 8:
                sign_flag_day8 = flag;
                break;
        }
        Save();
    }

    /// <summary>
    /// Reads the claimed flag for days 1–8. Any other day logs an error and returns 0, which looks
    /// the same as an unclaimed day to callers.
    /// </summary>
    public int GetDayRewardFlag(int day)
    {
        switch (day)
        {
            case 1:
                return sign_flag_day1;
            case 2:
                return sign_flag_day2;
            case 3:
                return sign_flag_day3;
            case 4:
                return sign_flag_day4;
            case 5:
                return sign_flag_day5;
            case 6:
                return sign_flag_day6;
            case 7:
                return sign_flag_day7;
            case 8:
                return sign_flag_day8;
			default:
				UnityEngine.Debug.LogError("GetDayRewardFlag() - illegal, day:" + day);
				break;
        }
        
        return 0;
    }

    /// <summary>
    /// Unlike the other Save methods, this one also raises taskChangeAction, so listeners refresh
    /// after every sign-in change, including each property set.
    /// </summary>
    public void Save()
    {
        DataMgr.SetData<SignData>(this);

        if (GameAction.taskChangeAction != null)
        {
            GameAction.taskChangeAction();
        }
    }
    
}

/// <summary>
/// Task state saved under "Player_TaskDataFlag": the timestamp of the last task reset and the daily
/// score-multiple flag.
/// </summary>
public class TaskData : Data
{
    public override string Key() { return "Player_TaskDataFlag"; }
    public int m_reflesh_task_timestamp = 0;
    // 上次重置任务的时间戳
    public int Reflesh_Task_TimeStamp
    {
        set
        {
            m_reflesh_task_timestamp = value;
            Save();
        }
        get { return m_reflesh_task_timestamp; }
    }
    public int m_HaveAddScoringMultiple = 0;
    //0为没有增加积分倍数;1为当天增加积分倍数
    public int HaveAddScoringMultiple
    {
        // The value is saved before scoringMultipleChangeAction fires, so listeners that read
        // GlobalData.scoringMultiple see the new flag.
        set
        {
            m_HaveAddScoringMultiple = value;
            Save();
            if (GameAction.scoringMultipleChangeAction != null)
            {
                GameAction.scoringMultipleChangeAction();
            }
        }
        get { return m_HaveAddScoringMultiple; }
    }

    public void Save()
    {
        DataMgr.SetData<TaskData>(this);
    }
}


/// <summary>
/// Main player state saved under "Player_MainDataFlag", including player id, name, rank, daily
/// bless and infinite counters, and stamina timing. Several getters are computed from TaskData or
/// Teng config rather than stored.
/// </summary>
public class GlobalData : Data
{
    public override string Key() { return "Player_MainDataFlag"; }
    
    
    //extra common data
    private int _bless_task = 0;//当天祝福任务次数
    private int _bless_infinite = 0;//当天祝福无限次数
    private int _tili_infinite = 0;
    /// <summary>
    /// This counter starts at 1, while the other daily counters above start at 0.
    /// </summary>
    private int _doublegold_infinite = 1;// 当天双倍金币无限次数
    
    
    
    //plyaer info
    public int m_curPlayerId = 0;
    public int curPlayerId
    {
        set
        {
            m_curPlayerId = value;
            Save();
        }
        get { return m_curPlayerId; }
    }


    public string _name = string.Empty;
    public string name
    {
        set
        {
            _name = value;
            Save();
            // The name label is refreshed only when the top window exists and is open; otherwise
            // the new name simply waits in the save.
            if (SingletonWindow<MainFrameTopWindow>.Instance != null && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
                SingletonWindow<MainFrameTopWindow>.Instance.RefleshName();
            
        }
        get { return _name; }
    }


    private int _canModifyName = 1;//是否能修改名字
    public int canModifyName
    {
        set
        {
            _canModifyName = value;
            Save();
        }
        get { return _canModifyName; }
    }



    private int _lastRank = 0;//最后排名
    public int lastRank
    {
        set
        {
            _lastRank = value;
            Save();
        }
        get { return _lastRank; }
    }

	//积分倍数
	public int scoringMultiple
    {
        get
        {
            // Sums a base of 1, the 0/1 task flag and the current Teng config bonus. For example,
            // flag 1 with a config bonus of 2 gives a multiple of 4.
            return 1 + GameData.taskData.HaveAddScoringMultiple + ConfigTengDataMgr.GetCurAddScoringMultiple();
        }
    }
    public int allPlayerAddLife
    {
        get
        {
            return ConfigTengDataMgr.GetCurAddLife();
        }
    }
    //每一局最多可以补充多少体力
    public int everyGameCanReFullLife
    {
        get
        {
            return ConfigTengDataMgr.GetReFullLifeTimes();
        }
    }

	//祝福任务次数
    public int bless_task
    {
		set
        {
            _bless_task = value;
            Save();
        }
		get { return _bless_task; }
	}

	//祝福无限次数		
    public int bless_infinite		    
    {
		set
        {
            _bless_infinite = value;
            Save();
        }
		get { return _bless_infinite; }
	}


    /// <summary>
    /// After saving, listeners receive the current stamina together with the new infinite flag.
    /// </summary>
    public int tili_infinite { set
        {
            _tili_infinite = value;
            Save();
            if (GameAction.tiliChangeAction != null)
                GameAction.tiliChangeAction(tili, tili_infinite);
        }
        get { return _tili_infinite; }
    }

    public int doublegold_infinite
    {
        set
        {
            _doublegold_infinite = value;
            Save();
        }
        get { return _doublegold_infinite; }
    }

    public int tili
    {
        set
        {
            // The check runs before the new count is written, so it tests the old stamina. If
            // stamina was already at tili_max or infinite stamina was on, the regen clock restarts
            // from now.
            int max = ConfigConstantDataMgr.GetInt("tili_max");
            if (GameData.globalData.tili >= max || GameData.globalData.tili_infinite != 0)
            {
                GameData.globalData.lastAddTiliTime = MainFrameTopWindow.GetNowSeconds();
            }   

            // Stamina is stored as the count of item 3, and negative values are clamped to 0. This
            // setter does not call GlobalData.Save itself; only the lastAddTiliTime assignment
            // saves.
            GameData.SetItemNum(3, Mathf.Clamp(value, 0, int.MaxValue));
            if (GameAction.tiliChangeAction != null)
                GameAction.tiliChangeAction(tili, tili_infinite);
        }
        get 
        {
            return GameData.GetItemNum(3);
        }
    }

    /// <summary>
    /// Time of the last stamina top-up, in the seconds returned by
    /// MainFrameTopWindow.GetNowSeconds.
    /// </summary>
    public int _lastAddTiliTime = 0;
    public int lastAddTiliTime
    {
        set
        {
            _lastAddTiliTime = value;
            Save();
        }
        get { return _lastAddTiliTime; }
    }

    public void Save()
    {
        DataMgr.SetData<GlobalData>(this);
    }
}


/// <summary>
/// Dungeon progress saved under "Player_DungeonDataFlag": the current stage and the star reward
/// level claimed so far.
/// </summary>
public class DungeonData : Data
{
	public override string Key() { return "Player_DungeonDataFlag"; }

	public int m_cur = 0;			// 当前关卡

	public int cur 	// 当前关卡
	{
		set
		{
			m_cur = value;
			Save();
		}
		get {return m_cur;}
	}

	public int cur_StarReward_Lv = 0; // 当前领取星星奖励等级
	public int Cur_StarReward_Lv
	{
		set
		{
			cur_StarReward_Lv = value;
			Save();
		}
		get {return cur_StarReward_Lv;}
	}



	public void Save()
	{
		DataMgr.SetData<DungeonData>(this);
	}
}

/// <summary>
/// High scores from the result pages, each with its timestamp, saved under "Player_ResultDataFlag"
/// for the endless mode and the dungeon mode.
/// </summary>
public class ResultData : Data
{
    public override string Key() { return "Player_ResultDataFlag"; }

    private int m_kupao_highscore = 0;				// 结果页面最高分数
    private int m_kupao_highscore_timestamp = 0;

    private int m_level_highscore = 0;				// 结果页面最高逐鹿分数
    private int m_level_highscore_timestamp = 0;

    public int LastKuapoHighScore
    {
        set
        {
            m_kupao_highscore = value;
            Save();
        }
        get { return m_kupao_highscore;}
    }

    public int KuapoHighScoreTimestamp
    {
        set
        {
            m_kupao_highscore_timestamp = value;
            Save();
        }
        get { return m_kupao_highscore_timestamp; }
    }

    public int LastLevelHighScore
    {
        set
        {
            m_level_highscore = value;
            Save();
        }
        get { return m_level_highscore; }
    }

    public int LevelHighScoreTimestamp
    {
        set
        {
            m_level_highscore_timestamp = value;
            Save();
        }
        get { return m_level_highscore_timestamp; }
    }

    public void Save()
    {
        DataMgr.SetData<ResultData>(this);
    }
}

/// <summary>
/// Plain record of a purchase id, its last buy timestamp and how many times it has been bought.
/// </summary>
public class PurchaseData
{
    public int purchase_id;
    public int buy_timestamp;
    public int buy_num;         //已被购买的次数
    public PurchaseData()
	{}
    public PurchaseData(int id, int timestamp, int num)
	{
        purchase_id = id;
        buy_timestamp = timestamp;
        buy_num = num;
	}
}

/// <summary>
/// Shop state saved under "Player_ShopDataFlag": the number of stamina purchases made.
/// </summary>
public class ShopData : Data
{
    public override string Key() { return "Player_ShopDataFlag"; }

    private int shop_tili_num;    //已购买体力的次数


    public int Shop_Tili_Num
    {
        set
        {
            shop_tili_num = value;
            Save();
        }
        get { return shop_tili_num; }
    }

    public void Save()
    {
        DataMgr.SetData<ShopData>(this);
    }

}

/// <summary>
/// Plain record of a gift bag id, when it was opened, how often it was opened and how many were
/// bought.
/// </summary>
public class GiftBagData
{
    public string giftBagId;
    public int open_timestamp;
    public int open_times;
    public int buy_num;
    public GiftBagData()
    { }
    public GiftBagData(string giftId, int timestamp, int times, int num)
    {
        giftBagId = giftId;
        open_timestamp = timestamp;
        open_times = times;
        buy_num = num;
    }
}


/// <summary>
/// Tutorial progress saved under "Player_GuideDataFlag" as the current guide id.
/// </summary>
public class GuideData : Data
{
    public override string Key() { return "Player_GuideDataFlag"; }
    private int m_guide_id;
    public int guide_id
    {
        set
        {
            // The old m_guide_id is compared before it is overwritten. Moving from the first guide
            // to its next_id reports the start event. Changing to the last guide's next_id reports
            // the end event. Assigning first would break both tests.
            ConfigGuideData firstGuide = ConfigGuideDataMgr.GetFirstGuide();
            ConfigGuideData lastGuide = ConfigGuideDataMgr.GetLastGuide();
            if ((firstGuide.id == m_guide_id) && (firstGuide.next_id == value))
            {
                PluginRequest.Instance.OnEvent("新手引导开始");
                Logger.Debug("新手引导开始");
            }
            else if ((lastGuide.next_id == value) && (m_guide_id != value))
            {
                PluginRequest.Instance.OnEvent("新手引导结束");
                Logger.Debug("新手引导结束");
            }
            m_guide_id = value;
            Save();
        }
        get { return m_guide_id; }
    }

    public void Save()
    {
        DataMgr.SetData<GuideData>(this);
    }
}
