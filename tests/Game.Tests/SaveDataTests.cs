/*
 * Checks the save layer on a small config set written to a new temporary folder for each test,
 * with PlayerPrefs pointed at that test's own prefs folder. DataMgr.Load reads the records and
 * GameData.Init builds the static access over them; Reload repeats both, as a restart on the same
 * save would. Dispose releases run data, drops the item-change listener and reloads the shipped
 * tables so later tests see them.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Save data: DataMgr keeps the records in PlayerPrefs, GameData is the static face, KupaoData the run.
public class SaveDataTests : IDisposable
{
    private readonly string m_prefs;

    public SaveDataTests()
    {
        string root = Path.Combine(Path.GetTempPath(), "savedata-tests", Guid.NewGuid().ToString("N"));
        string cfg = Path.Combine(root, "config");
        Directory.CreateDirectory(cfg);
        // tili_max 10 makes a new save start with 10; the daily quests are a best-score one with
        // goal 1000 and a jump count with goal 20.
        File.WriteAllText(Path.Combine(cfg, "ConfigConstantData.json"), "[{\"key\":\"tili_max\",\"value\":\"10\"}]");
        File.WriteAllText(Path.Combine(cfg, "ConfigDailyQuestData.json"),
            "[{\"id\":101,\"trigger\":\"challenge_score\",\"trigger_args_list\":[1000],\"desc\":\"score\"}," +
            "{\"id\":102,\"trigger\":\"jump_times\",\"trigger_args_list\":[20],\"desc\":\"jump\"}]");
        File.WriteAllText(Path.Combine(cfg, "ConfigGuideData.json"), "[{\"id\":1,\"next_id\":0}]");
        // The dungeon rows are out of id order, so the first stage is found by id, not by row
        // position.
        File.WriteAllText(Path.Combine(cfg, "ConfigDungeonData.json"), "[{\"id\":1001002},{\"id\":1001001},{\"id\":1002001}]");
        Singleton<ConfigManager>.Create().LoadAll(cfg);
        Singleton<Clock>.Create();
        // Releasing any run left by another test means TemporaryNum sees no run unless a test
        // creates one.
        Singleton<KupaoData>.Release();
        m_prefs = Path.Combine(root, "prefs");
        PlayerPrefs.DataFolder = m_prefs;
        DataMgr.Load();
        GameData.Init();
    }

    public void Dispose()
    {
        Singleton<KupaoData>.Release();
        GameAction.itemChangeAction = null;
        Singleton<ConfigManager>.Instance.LoadAll(Application.streamingAssetsPath);   // the real tables again
    }

    // a fresh start of the game on the same save folder
    private void Reload()
    {
        PlayerPrefs.DataFolder = m_prefs;
        DataMgr.Load();
        GameData.Init();
    }

    [Fact]
    public void RecordSetThroughPropertyIsReadBackAfterReload()
    {
        GameData.globalData.canModifyName = 0;
        GameData.resultData.LastKuapoHighScore = 1234;
        GameData.signData.SetDayRewardFlag(3, 1);
        GlobalData before = GameData.globalData;
        Reload();
        Assert.NotSame(before, GameData.globalData);
        Assert.Equal(0, GameData.globalData.canModifyName);
        Assert.Equal(1234, GameData.resultData.LastKuapoHighScore);
        Assert.Equal(1, GameData.signData.GetDayRewardFlag(3));
        Assert.Equal(0, GameData.signData.GetDayRewardFlag(4));

        // fields missing from the save keep their ctor defaults
        PlayerPrefs.SetString("Player_MainDataFlag", "{\"_bless_task\":2}");
        PlayerPrefs.Save();
        Reload();
        Assert.Equal(2, GameData.globalData.bless_task);
        Assert.Equal(1, GameData.globalData.canModifyName);
        Assert.Equal(1, GameData.globalData.doublegold_infinite);
    }

    [Fact]
    public void AddItemFiresItemChangeAndSurvivesReload()
    {
        int gotId = 0, gotNum = 0;
        GameAction.itemChangeAction = (id, num) => { gotId = id; gotNum = num; };
        GameData.AddItem(2, 50);
        GameData.AddItem(2, 25);
        Assert.Equal(2, gotId);
        // The listener receives the new total, not the amount added: 50 then 25 report 75.
        Assert.Equal(75, gotNum);
        GameData.AddItem(21005, 2);
        Reload();
        Assert.Equal(75, GameData.gold);
        Assert.Equal(2, GameData.GetItemNum(21005));
    }

    [Fact]
    public void TiliStopsAtZeroAndRestartsTheClockWhenItWasFull()
    {
        Assert.Equal(10, GameData.globalData.tili);     // a new save starts full
        GameData.globalData.lastAddTiliTime = 5;
        GameData.globalData.tili = 9;                   // was full: regen clock restarts now
        Assert.Equal(9, GameData.GetItemNum(3));
        Assert.NotEqual(5, GameData.globalData.lastAddTiliTime);

        // 9 minus 20 clamps to 0, and since tili was not full the regen time stays at 5.
        GameData.globalData.lastAddTiliTime = 5;
        GameData.globalData.tili = GameData.globalData.tili - 20;
        Assert.Equal(0, GameData.globalData.tili);
        Assert.Equal(5, GameData.globalData.lastAddTiliTime);
    }

    [Fact]
    public void TemporaryNumAddsTheRunInProgress()
    {
        TaskItemData best = new TaskItemData(101, 500, 1000, 0);    // challenge_score: best of
        TaskItemData jumps = new TaskItemData(102, 3, 20, 0);       // jump_times: cumulative
        KupaoData run = Singleton<KupaoData>.Create();
        run.AddScore(800);
        run.numJumps = 2;
        // The best-score task takes the larger of its num and the run's score: 800 over 500, then
        // 900 over 800. The jump task adds the run's 2 jumps to its 3, and reads 3 again once the
        // run is released.
        Assert.Equal(800, best.GetTemporaryNum());
        best.num = 900;
        Assert.Equal(900, best.GetTemporaryNum());
        Assert.Equal(5, jumps.GetTemporaryNum());
        Singleton<KupaoData>.Release();
        Assert.Equal(3, jumps.GetTemporaryNum());
    }

    [Fact]
    public void RunCountersUpdateTodaysTasks()
    {
        Assert.Equal(2, GameData.GetTaskNum());
        GameData.AddJump(4);
        GameData.AddJump(1);
        // The score task keeps its best, 300 over 200, while jumps add up, 4 + 1 = 5.
        GameData.RefleshScore(300);
        GameData.RefleshScore(200);
        for (int i = 0; i < GameData.GetTaskNum(); i++)
        {
            TaskItemData task = GameData.GetTask(i);
            Assert.Equal(task.id == 101 ? 300 : 5, task.num);
            Assert.Equal(task.id == 101 ? 1000 : 20, task.max);
        }
        // Only two quests exist, so index 2 gives null.
        Assert.Null(GameData.GetTask(2));
    }

    [Fact]
    public void DungeonMinMaxNamesTheFirstAndTheHighestOpenStage()
    {
        int min, max;
        // A new save has only the first stage open, so min and max are both 1001001.
        GameData.GetDungeonMinMax(out min, out max);
        Assert.Equal(1001001, min);
        Assert.Equal(1001001, max);
        GameData.SetDungeonStar(1001001, 2);
        GameData.SetDungeonStar(1001002, 3);
        GameData.GetDungeonMinMax(out min, out max);
        // Stars on 1001001 and 1001002 make 1002001 the highest open stage; the star total is 2 +
        // 3 = 5.
        Assert.Equal(1002001, max);
        Assert.Equal(5, GameData.GetAllDungeonStar());
    }
}
