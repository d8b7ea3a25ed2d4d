/*
 * Drives three parts of the level result screen: a pass panel, a fail panel and a background panel
 * with stars and buttons. Each wraps a prefab GameObject and caches its child widgets once in the
 * constructor, so later Refresh and Show calls only set text, sprites and visibility. All three
 * read shared state from GameData, the current KupaoModeTask and the LevelResultWindow singleton,
 * mainly CurDungeonStar. The background panel also writes HasShowBgPanel back to that window. The
 * first-pass reward flow hands control back to LevelResultWindow.ShowAfterFirstPassReward.
 */
using UnityEngine;
using System.Collections.Generic;
public class LevelResultPassPanel
{
    private int StartScore;
    private GameObject m_panel;
    private GameObject m_reward;
    private UILabel lb_score;
    private UILabel lb_reward_GoldNum;
    private UILabel lb_History;
    private UISprite[] reward_icons;
    private UILabel[] reward_nums;
    private static Utils.VoidHandle ma;
    public LevelResultPassPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        lb_score = Utils.Find<UILabel>(m_panel, "LB_Score");
        lb_reward_GoldNum = Utils.Find<UILabel>(m_panel, "LB_GoldNum");
        lb_History = Utils.Find<UILabel>(m_panel, "BG_History/LB_Content");

        // Four reward slots: index i maps to reward/icon_{i+1} and its Num child label.
        reward_icons = new UISprite[4];
        reward_nums = new UILabel[4];
        for (int i = 0; i < 4; i++)
        {
            reward_icons[i] = Utils.Find<UISprite>(m_panel, string.Format("reward/icon_{0}", i + 1));
            reward_nums[i] = Utils.Find<UILabel>(m_panel, string.Format("reward/icon_{0}/Num", i + 1));
        }
        m_reward = Utils.Find(m_panel, "reward");

    }

    public void RefreshScore(string score)
    {

        lb_score.text = score;
    }
    /// <summary>
    /// GameData's LastLevelHighScore is overwritten with StartScore only when the stored value is
    /// not larger, and the label then shows the stored value. For example, stored 1200 with
    /// StartScore 1500 becomes 1500.
    /// </summary>
    public void RefreshLastHighScore()
    {
        if (GameData.resultData.LastLevelHighScore <= StartScore)
            GameData.resultData.LastLevelHighScore = StartScore;

        lb_History.text = string.Format("历史最佳：{0}", GameData.resultData.LastLevelHighScore);
    }

    public void RefreshGoldNum(string goldNum)
    {
        // The label is also made visible here, so it appears only once a gold amount has been set.
        lb_reward_GoldNum.text = goldNum;
        lb_reward_GoldNum.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rewards are granted only when the dungeon's saved star count is still 0 while this run
    /// earned at least one star. This depends on the saved stars not yet holding this run's result.
    /// Either way the flow ends in ShowAfterFirstPassReward: directly when there is no reward,
    /// otherwise from RewardWindow's close handler.
    /// </summary>
    public void RefreshFirstPassReward()
    {
        Logger.Debug("dungeonData.id == "+GameData.GetDungeonStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id)+" CurDungeonStar = "+SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar);
        if (GameData.GetDungeonStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id) == 0 
            && SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar > 0)
        {
            //open first pass reward window
            List<ConfigDungeonData.Reward> rewardConfigs = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetReward(ConfigDungeonData.RewardType.FirstSuccess);
            List<ItemData> rewards = new List<ItemData>();
            // Each FirstSuccess reward is added to the inventory and reported to PluginRequest
            // before RewardWindow opens. The grant therefore happens whether or not the window is
            // closed.
            for(int i = 0; i < rewardConfigs.Count; i++)
            {
                ItemData data = new ItemData();
                data.id = rewardConfigs[i].item_id;
                data.num = rewardConfigs[i].count;
                rewards.Add(data);
                //加物品
                GameData.AddItem(data.id, data.num);
                //通知统计
                ConfigItemData configData = ConfigItemDataMgr.Get(data.id);
                PluginRequest.Instance.GetItem(data.id.ToString(), configData.name, data.num, "关卡首通奖励");
            }
            SingletonWindow<RewardWindow>.Instance.OpenByType(0, rewards, ConfigMultilingualDataMgr.Get((int)TextForMatType.TextForMat_GetReward).value);
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(delegate(){
                Logger.Debug("ShowAfterFirstPassReward");
                SingletonWindow<LevelResultWindow>.Instance.ShowAfterFirstPassReward();
            });
        }else{
            // The reward row is hidden when no first-pass reward applies.
            m_reward.gameObject.SetActive(false);
            SingletonWindow<LevelResultWindow>.Instance.ShowAfterFirstPassReward();
        }
    }
}
/// <summary>
/// Shows total coins, the dungeon description and progress on objective 0.
/// </summary>
public class LevelResultFailPanel
{
    private GameObject m_panel;
    private UILabel lb_task_name;
    private UILabel lb_fail_GoldNum;
    private UILabel lb_task_num;

    public LevelResultFailPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        lb_task_name = Utils.Find<UILabel>(m_panel, "lb_name");
        lb_task_num = Utils.Find<UILabel>(m_panel, "lb_task");
        lb_fail_GoldNum = Utils.Find<UILabel>(m_panel, "LB_GoldNum");
    }

    public void RefreshTaskData()
    {
        lb_fail_GoldNum.text = string.Format("{0}", Singleton<KupaoData>.Instance.GetTotalCoins(true));
        lb_task_name.text = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetDesc();  
        // Only the first objective is shown, as current/target; 7 of 10 reads "7/10".
        int curTaskNum = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().GetObjectiveNum(0);
        int totalTaskNum = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetTargetNum(0);
        lb_task_num.text = string.Format("{0}/{1}", curTaskNum, totalTaskNum);
    }
}
/// <summary>
/// Owns the title art, the pass and fail star groups and the three result buttons. Button layout
/// depends on LevelResultWindow's CurDungeonStar.
/// </summary>
public class LevelResultBgPanel
{
    private GameObject m_panel;
    private GameObject reward_star;
    private GameObject fail_star;
    private UISprite titleBG1, titleBG2, titleBG3;
    private UISprite[] sp_stars;
    private UILabel lb_strong;

    private GameObject btn_Restart;
    private GameObject btn_Strong;
    private GameObject btn_Back;
    private GameObject bg;

    public LevelResultBgPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        bg = Utils.Find(m_panel, "BG");
        titleBG1 = Utils.Find<UISprite>(m_panel, "BG/Bg1");
        titleBG2 = Utils.Find<UISprite>(m_panel, "BG/Bg2");
        titleBG3 = Utils.Find<UISprite>(m_panel, "BG/Bg3");
        fail_star = Utils.Find(m_panel, "fail_star");
        reward_star = Utils.Find(m_panel, "pass_star");
        lb_strong = Utils.Find<UILabel>(m_panel, "BTN_Strong/Label");
        // Three star sprites: index i maps to pass_star/star_{i+1}.
        sp_stars = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            sp_stars[i] = Utils.Find<UISprite>(m_panel, string.Format("pass_star/star_{0}", i + 1));
        }
        btn_Restart = Utils.Find(m_panel, "BTN_Restart");
        btn_Strong = Utils.Find(m_panel, "BTN_Strong");
        btn_Back = Utils.Find(m_panel, "BTN_Back");
        // Both star groups and the buttons start hidden. ShowBtn here already uses
        // LevelResultWindow.Instance, so that window must exist before this panel is built.
        fail_star.SetActive(false);
        reward_star.SetActive(false);
        ShowBtn(false);
    }

    /// <summary>
    /// The Strong caption uses text 26 while the current player is below max level. At max level it
    /// uses 87 if StrengthenWindow.IsAllMax() is true, otherwise 88.
    /// </summary>
    public void RefreshLabel()
    {
        int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
        if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= maxLv)
        {
            Logger.Debug("StrengthenWindow.IsAllMax() = " + StrengthenWindow.IsAllMax());
            if (StrengthenWindow.IsAllMax())
            {
                lb_strong.text = ConfigMultilingualDataMgr.Get(87).value;
            }
            else
                lb_strong.text = ConfigMultilingualDataMgr.Get(88).value;
        }
        else
            lb_strong.text = ConfigMultilingualDataMgr.Get(26).value;
    }

    /// <summary>
    /// The first CurDungeonStar sprites get ICO-star001 and the rest ICO-star002, so 2 stars lights
    /// star_1 and star_2. With any stars, the caption becomes text 57. With zero stars it repeats
    /// RefreshLabel's level-based choice, so whichever of the two runs last sets the caption.
    /// </summary>
    public void RefreshStarNum()
    {
        for (int i = 0; i < 3; i++)
        {
            if (i < SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar)
                sp_stars[i].spriteName = "ICO-star001";
            else
                sp_stars[i].spriteName = "ICO-star002";
        }

        if (SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar != 0)
        {
            lb_strong.text = ConfigMultilingualDataMgr.Get(57).value;
        }
        else
        {
            int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
            if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= maxLv)
            {
                Logger.Debug("StrengthenWindow.IsAllMax() = " + StrengthenWindow.IsAllMax());
                if (StrengthenWindow.IsAllMax())
                {
                    lb_strong.text = ConfigMultilingualDataMgr.Get(87).value;
                }
                else
                    lb_strong.text = ConfigMultilingualDataMgr.Get(88).value;
            }
            else
                lb_strong.text = ConfigMultilingualDataMgr.Get(26).value;
        }
    }

    public void ShowBg(bool pass)
    {
        // The first two title sprites share one pass or fail image, and the third switches the
        // title text.
        titleBG1.spriteName = pass ? "bg-jshdk001" : "bg-jshdk002";
        titleBG2.spriteName = pass ? "bg-jshdk001" : "bg-jshdk002";
        titleBG3.spriteName = pass ? "lab-chenggong001" : "lab-shibai001";
        bg.SetActive(true);
        Logger.Debug("ShowBg");
        TweenPosition tween = bg.GetComponent<TweenPosition>();
        // Resetting before PlayForward restarts the slide-in on every call instead of resuming a
        // finished tween; BG must carry a TweenPosition.
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void ShowPassOrFail(bool pass)
    {
        // Stars and caption are refreshed before the groups are toggled, so the group being
        // revealed is already up to date.
        RefreshStarNum();
        fail_star.SetActive(!pass);
        reward_star.SetActive(pass);
    }

    public void ShowBtn(bool isShow)
    {
        // Restart is always hidden, whatever isShow is, yet its layout is still set below.
        btn_Restart.SetActive(false);
        btn_Strong.SetActive(isShow);
        btn_Back.SetActive(isShow);
        SingletonWindow<LevelResultWindow>.Instance.HasShowBgPanel = isShow;
        // Zero stars enlarges Strong and one or two stars enlarges Restart, all on one row at y
        // -964. Three stars only moves Back and Strong to ±200 at normal scale, leaving Restart's
        // transform unchanged.
        if (SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar == 0)
        {
            btn_Strong.transform.localScale = new Vector3(1.1f, 1.2f, 1f);
            btn_Back.transform.localScale = Vector3.one;
            btn_Restart.transform.localScale = Vector3.one;

            btn_Back.transform.localPosition = new Vector3(-214, -964);
            btn_Strong.transform.localPosition = new Vector3(229, -964);
            btn_Restart.transform.localPosition = new Vector3(8, -964);
        }
        else if (SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar != 3)
        {

            btn_Restart.transform.localScale = new Vector3(1.1f, 1.2f, 1f);
            btn_Back.transform.localScale = Vector3.one;
            btn_Strong.transform.localScale = Vector3.one;
            btn_Back.transform.localPosition = new Vector3(-214, -964);
            btn_Strong.transform.localPosition = new Vector3(229, -964);
            btn_Restart.transform.localPosition = new Vector3(8, -964);
        }
        else
        {
            btn_Back.transform.localScale = Vector3.one;
            btn_Strong.transform.localScale = Vector3.one;
            btn_Back.transform.localPosition = new Vector3(-200, -964);
            btn_Strong.transform.localPosition = new Vector3(200, -964);
        }
    }
}
