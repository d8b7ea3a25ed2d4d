/*
 * Registers packet factory and handler pairs on the HTTP dispatcher for time sync, rank info, name
 * change, score submission and exchange. Data errors, disconnects and timeouts are all handled the
 * same way: the busy window closes, a network-check tip appears, and the event is logged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using HL.Core;
using HL.Unity.Core;

using CodeTitans.JSon;

/// <summary>
/// 游戏派发
/// </summary>
public class GameDispatch : HttpDispatch
{
    public GameDispatch()
    {
        RegisterFactory(new SyncTimePktFactory());
        RegisterHandle(new SyncTimeHandle());

        RegisterFactory(new GetRankInfoPktFactory());
        RegisterHandle(new GetRankInfoHandle());

        RegisterFactory(new ModifyNamePktFactory());
        RegisterHandle(new ModifyNameHandle());

        RegisterFactory(new SendScorePktFactory());
        RegisterHandle(new SendScoreHandle());

        RegisterFactory(new ExchangePktFactory());
        RegisterHandle(new ExchangeHandle());
    }

    public override void OnDataError()
    {
        // The busy window is closed first so the player is not left blocked behind it when the
        // request fails.
        BusyWindow.Instance.Close();
        TipsWindow.Open("请检查网络连接是否正常", 0f, 0f);

        Logger.Error("OnDataError");
    }

    public override void OnDisconnect()
    {
        BusyWindow.Instance.Close();
        TipsWindow.Open("请检查网络连接是否正常", 0f, 0f);

        Logger.Error("OnDisconnect");
    }

    public override void OnTimeout()
    {
        BusyWindow.Instance.Close();
        TipsWindow.Open("请检查网络连接是否正常", 0f, 0f);

        Logger.Error("OnTimeOut");
    }
}
