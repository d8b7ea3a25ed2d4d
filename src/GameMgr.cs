/*
 * Singleton MonoBehaviour that drives the app lifecycle. Awake applies Unity settings, starts the
 * Framework and chains asynchronous loading: config tables, then saved data and GameData, then
 * dialog registration and the resource list, and finally the main game state. Each frame ticks the
 * framework and turns the back or Escape key into closing one window layer per press. Pause is
 * forwarded to HUDWindow, and quit frees gift bags, saves DataMgr and disposes the framework.
 * Static helpers count calendar days between a stored timestamp and the clock's current time.
 */
using UnityEngine;

using System;



/// <summary>
/// 游戏控制器
/// </summary>
public class GameMgr : SingletonMonoBehaviour<GameMgr>
{
    /// <summary>
    /// Created in InitGame, then ticked every frame and disposed on quit. Awake always runs before
    /// Update, so it exists by the first tick.
    /// </summary>
    private Framework framework_;

    #region Unity function

    protected override void Awake()
    {
        base.Awake();

        // 初始化各个子模块
        InitUnity();
        // Game loading only starts its async chain here, so InitOther runs before the callbacks
        // below finish.
        InitGame();
        InitOther();
    }

    private void Update()
    {
        TickGame();
    }

    private void OnApplicationPause(bool pause)
    {
        PauseGame(pause);
    }

    private void OnApplicationQuit()
    {
        ExitGame();
    }

    #endregion

    private void InitUnity()
    {
        // unity相关初始化
        Application.targetFrameRate = 60;                                   // 同步垂直
        Screen.orientation = ScreenOrientation.Portrait;                    // 竖屏
        Screen.autorotateToLandscapeLeft = false;                           // 关闭左转
        Screen.autorotateToLandscapeRight = false;                          // 关闭右转
        Screen.autorotateToPortrait = false;                                // 关闭竖屏
        Screen.autorotateToPortraitUpsideDown = false;						// 关闭倒立
        // Seeding from the tick count makes random sequences differ between launches.
        UnityEngine.Random.seed = Environment.TickCount;					// 随机种子
    }


    // 初始化其它不在框架内的初始化工作
    private void InitOther()
    {
        // 存档加载后登入SDK
        PluginRequest.Instance.Login();
    }

    private void InitGame()
    {
        // 开启游戏框架
        framework_ = new Framework();
        framework_.Initialize();
        // 加载完配置表后，初始化本地数据
        // 加载好资源列表后，进入游戏状态
        ConfigControl.Load(()=>
        {
            //加载好物品配置表之后初始化游戏数据
            DataMgr.Load();
            // This runs inside the config callback because GameData needs the item tables.
            // DataMgr.Load must come first so GameData reads the loaded saves.
            GameData.Init();
			ConfigNameFilterDataMgr.Load();

			//注册对话框
			Singleton<WindowManager>.Instance.Register("RewardWindow");
			Singleton<WindowManager>.Instance.Register("MessageBox");
			Singleton<WindowManager>.Instance.Register("FragmentExchangeWindow");
            Singleton<WindowManager>.Instance.Register("TipsWindow");
            Singleton<WindowManager>.Instance.Register("GiftBagWindow");
            Singleton<WindowManager>.Instance.Register("GuideWindow");
            Singleton<WindowManager>.Instance.Register("LevelupWindow");

            // The main state is entered only after the resource list has been read, the last step
            // of the loading chain.
            Singleton<AssetMgr>.Instance.InitResourceCfg(() =>
            {
                // 进入游戏开始界面
                Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
            });
        });
    }

    // 游戏逻辑处理
    private void TickGame()
    {
        // 更新游戏框架
        framework_.Update();

        // android的返回键, 模拟esc按键
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            //GiftBag打开
            if (SingletonWindow<GiftBagWindow>.Instance != null && SingletonWindow<GiftBagWindow>.Instance.IsOpened)
                return;
            //境界称号界面
            if (SingletonWindow<BornWindow>.Instance != null && SingletonWindow<BornWindow>.Instance.IsOpened)
                return;
            //busy界面
            if (BusyWindow.Instance != null && BusyWindow.isOpened)
                return;
            //逐鹿引导
            if (GuideWindow.HasDungeon1Guide || GuideWindow.HasDungeon2Guide || GuideWindow.HasDungeon3Guide)
                return;
            // 根据当前模式对返回键做处理
            if (Module<KupaoModeMgr>.Instance != null && (Module<KupaoModeMgr>.Instance.taskMode == true || Module<KupaoModeMgr>.Instance.infiniteMode == true))
            {
                // In a run, an open message box, then an open reward window, take the back press
                // before the HUD does.
                if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
                {
                    SingletonWindow<MessageBox>.Instance.Close();
                }
                else if (SingletonWindow<RewardWindow>.Instance != null && SingletonWindow<RewardWindow>.Instance.IsOpened)
                {
                    SingletonWindow<RewardWindow>.Instance.Close(); 
                }
                else
                {
                    Logger.Debug(" Module<KupaoModeMgr>.Instance != null ");
                    if (SingletonWindow<HUDWindow>.Instance !=  null && SingletonWindow<HUDWindow>.Instance.IsOpened)
                    {
                        // These HUD dialogs ignore back entirely, so the player must answer them
                        // with their own buttons.
                        if (SingletonWindow<HUDWindow>.Instance.readyDlg.opened || SingletonWindow<HUDWindow>.Instance.reviveDlg.opened || SingletonWindow<HUDWindow>.Instance.friendDlg.opened)
                            return;

                        if (SingletonWindow<HUDWindow>.Instance.purchaseDlg.opened)
                        {
                            SingletonWindow<HUDWindow>.Instance.purchaseDlg.Close();
                        }
                        else
                        {
                            // If the run is already paused, back dismisses the pause dialog and
                            // opens the ready dialog, which clears the flag. Otherwise, back
                            // pauses the infinite mode, opens the pause dialog and notifies the
                            // plugin.
                            if (PluginRequest.KupaoPauseState)
                            {
                                SingletonWindow<HUDWindow>.Instance.readyDlg.Open();
                                SingletonWindow<HUDWindow>.Instance.pauseDlg.Close();
                                PluginRequest.KupaoPauseState = false;
                            }
                            else
                            {
                                Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause(true, true);
                                SingletonWindow<HUDWindow>.Instance.pauseDlg.Open();
                                PluginRequest.Instance.OnGamePause();
                            }
                        }
                    }
                    else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                    {
                        // Result windows ignore back until their background panel is showing;
                        // after that, back closes them and returns to the main state.
                        if (!SingletonWindow<LevelResultWindow>.Instance.HasShowBgPanel)
                            return;
                        SingletonWindow<LevelResultWindow>.Instance.Close();
                        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
                    }
                    else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                    {
                        if (!SingletonWindow<KupaoResultWindow>.Instance.HasShowBgPanel)
                            return;
                        SingletonWindow<KupaoResultWindow>.Instance.Close();
                        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
                    }
                }
            }
            else
            {
                // Outside a run, only the first open window in this fixed order is closed, so each
                // press peels off one layer.
                if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
                {
                    SingletonWindow<MessageBox>.Instance.Close();
                }
                else if (SingletonWindow<RewardWindow>.Instance != null && SingletonWindow<RewardWindow>.Instance.IsOpened)
                {
                    SingletonWindow<RewardWindow>.Instance.Close();
                }
                else if (SingletonWindow<TengWindow>.Instance != null && SingletonWindow<TengWindow>.Instance.IsOpened)
                {
                    SingletonWindow<TengWindow>.Instance.Close();
                }
                else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.Close();
                }
                else if (SingletonWindow<PurchaseWindow>.Instance != null && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
                {
                    SingletonWindow<PurchaseWindow>.Instance.OnClickClose(null);
                }
                else if (SingletonWindow<KupaoShopWindow>.Instance != null && SingletonWindow<KupaoShopWindow>.Instance.IsOpened)
                {
                    // An open instruction overlay is dismissed before the shop itself closes.
                    if (KupaoShopWindow.openInstruct)
                        SingletonWindow<KupaoShopWindow>.Instance.OnClickInstrucMask(null);
                    else
                        SingletonWindow<KupaoShopWindow>.Instance.OnClickClose(null);
                }
                else if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened)
                {
                    // On the map, back closes the star reward window first, then the instruction
                    // overlay or detail panel, and only then leaves the map.
                    if (SingletonWindow<StarRewardWindow>.Instance != null && SingletonWindow<StarRewardWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<StarRewardWindow>.Instance.Close();
                    }
                    else if (MapWindow.hasOpenDetail)
                    {
                        if (MapWindow.openInstruct)
                            SingletonWindow<MapWindow>.Instance.OnClickInstrucMask(null);
                        else
                            SingletonWindow<MapWindow>.Instance.OnClickDetailReturn(null);
                    }
                    else
                    {
                        SingletonWindow<MapWindow>.Instance.OnClickReturn(null);
                    }
                }
                else if (SingletonWindow<SetNameWindow>.Instance != null && SingletonWindow<SetNameWindow>.Instance.IsOpened)
                {
                    SingletonWindow<SetNameWindow>.Instance.Close();
                }
                else if (SingletonWindow<RankWindow>.Instance != null && SingletonWindow<RankWindow>.Instance.IsOpened)
                {
                    SingletonWindow<RankWindow>.Instance.Close();
                }
                else if (SingletonWindow<SignGiftWindow>.Instance != null && SingletonWindow<SignGiftWindow>.Instance.IsOpened)
                {
                    Logger.Debug("SignGiftWindow.Instance == " + SingletonWindow<SignGiftWindow>.Instance.IsOpened);
                    SingletonWindow<SignGiftWindow>.Instance.Close();
                }
                else if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
                {
                    //强化界面关闭
                    SingletonWindow<StrengthenWindow>.Instance.Close();
                }
                else if (SingletonWindow<TaskWindow>.Instance != null && SingletonWindow<TaskWindow>.Instance.IsOpened)
                {
                    SingletonWindow<TaskWindow>.Instance.Close();
                }
                else if (SingletonWindow<SettingWindow>.Instance != null && SingletonWindow<SettingWindow>.Instance.IsOpened)
                {
                    SingletonWindow<SettingWindow>.Instance.Close();
                }
                // 游戏开始界面
                else if (SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened)
                {
                    // When HasExitOwnFlag is set, a confirm box appears and its last callback
                    // calls ExitGame, while the Array callback does nothing. Otherwise the plugin
                    // exits straight away.
                    if (GameDef.HasExitOwnFlag)
                    {
						string exitPrompt = MainWindow.exit();
						
						MessageBox.Open("退出游戏", exitPrompt,ConfigMultilingualDataMgr.Get(21).value, ConfigMultilingualDataMgr.Get(20).value,
                            MessageBox.Mode.OkCancel, (Array args) =>
                        {
                        }, null, () =>
                        {
                            PluginRequest.Instance.ExitGame();
                        });
                    }
                    else
                    {
                        PluginRequest.Instance.ExitGame();
                    }
                }
            }
        }

    }

    // 把游戏的暂停放在这个函数里面
    private void PauseGame(bool pause)
    {
        HUDWindow.OnApplicationPause(pause);
    }

    // 游戏退出时的清理工作
    private void ExitGame()
    {
        // Gift bags are freed and the saves written before the framework is disposed.
        GiftBagWindow.Free();
        DataMgr.Save();
        framework_.Dispose();
    }


    // 重启游戏
    public static void RestartGame()
    {

    }

    /// <summary>
    /// Counts calendar days from the timestamp to now by DayOfYear, not by elapsed hours. For
    /// example, Dec 30 2023 (day 364) to Jan 2 2024 (day 2) gives 2 + 365 − 364 = 3. A gap of more
    /// than one year multiplies the earlier year's length by the year gap. A later timestamp in the
    /// same year gives a negative result.
    /// </summary>
    public static int DiffDay(int timestamp)
    {
        DateTime nowTime = Singleton<Clock>.Instance.dateTime;
        DateTime invalidTime = Singleton<Clock>.Instance.GetTime(timestamp);

        int diffDay = 0;
        if (nowTime.Year - invalidTime.Year > 1)
        {
            diffDay = nowTime.DayOfYear + DayOfYear(invalidTime.Year) * (nowTime.Year - invalidTime.Year) - invalidTime.DayOfYear;
        }
        else if ((nowTime.Year - invalidTime.Year == 1))
        {
            diffDay = nowTime.DayOfYear + DayOfYear(invalidTime.Year) - invalidTime.DayOfYear;
        }
        else
        {
            diffDay = nowTime.DayOfYear - invalidTime.DayOfYear;
        }
        return diffDay;

    }

    public static int DayOfYear(int year)
    {
        int day;
        // Gregorian rule: 2024 and 2000 give 366, while 1900 and 2023 give 365.
        if ((year % 4 == 0 && year % 100 != 0) || year % 400 == 0)
        {
            day = 366;
        }
        else
        {
            day = 365;
        }
        return day;
    }
}
