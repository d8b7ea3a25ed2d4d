/*
 * Drives the game's HTTP requests against a local GameServer.Server. Each test starts the server
 * and the game, then steps frames until the start-up time sync has opened the sign-in gift window.
 * It then checks one outcome in the captured Debug.Logs and the windows. The server sits in a
 * static field shared by all tests, so a test that stops it restarts it in finally.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The HTTP dispatch against the game server stand-in: time sync at start, scores and the
// leaderboard, and the three failure hooks.
public class NetworkTests
{
    private static GameServer.Server server;

    // One server for these tests, on the port of settings.json.
    private static void StartServer()
    {
        server = GameHarness.StartServer();
    }

    private static bool Logged(string text)
    {
        lock (UnityEngine.Debug.Logs) return UnityEngine.Debug.Logs.Any(l => l.Contains(text));
    }

    private static string TipText()
    {
        return SingletonWindow<TipsWindow>.Instance.Find<UILabel>("AnchorCenter/lb_text").text;
    }

    [Fact]
    public void StartTimeSyncSetsTheClockAndOpensSignGift()
    {
        StartServer();
        GameHarness.Start();
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);

        string reply;
        // First throws when no currentTime reply was logged; the digits after "time": in that
        // reply must be the value handed to Clock.SetGameTime.
        lock (UnityEngine.Debug.Logs) reply = UnityEngine.Debug.Logs.First(l => l.Contains("\"action\":\"currentTime\""));
        string time = Regex.Match(reply, "\"time\":(\\d+)").Groups[1].Value;
        Assert.True(Logged("Clock.SetGameTime " + time));
        // The clock keeps running after the sync, so up to 5 seconds past the server time is
        // allowed: a time of 1000 accepts 1000 to 1005.
        Assert.InRange(Singleton<Clock>.Instance.seconds, long.Parse(time), long.Parse(time) + 5);
    }

    [Fact]
    public void StoppedServerGivesOnDisconnect()
    {
        StartServer();
        GameHarness.Start();
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);

        server.Stop();
        try
        {
            SendAgent.SendScoreReq(10);
            // Busy opens as soon as the request is sent, before any frame runs.
            Assert.True(BusyWindow.isOpened);
            GameHarness.StepUntil(() => Logged("OnDisconnect"));
            Assert.False(BusyWindow.isOpened);
            Assert.True(SingletonWindow<TipsWindow>.Instance.IsOpened);
            Assert.Equal("请检查网络连接是否正常", TipText());
        }
        finally
        {
            server.Start();
        }
    }

    [Fact]
    public void ReplyThatIsNotJsonGivesOnDataError()
    {
        StartServer();
        GameHarness.Start();
        GameHarness.StepUntil(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened);

        // Something else answers on the server's port.
        server.Stop();
        HttpListener listener = new HttpListener();
        // Takes the stopped server's port, so the game's next request is answered here.
        listener.Prefixes.Add("http://127.0.0.1:" + server.Port + "/");
        listener.Start();
        try
        {
            // Answers one request with an HTML body; the catch absorbs the exception GetContext
            // throws when Close ends the wait, and IsBackground keeps the thread from holding the
            // process open.
            new Thread(() =>
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("<html>not json</html>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // closed by the test
                }
            }) { IsBackground = true }.Start();

            SendAgent.SendScoreReq(10);
            GameHarness.StepUntil(() => Logged("OnDataError"));
            Assert.False(BusyWindow.isOpened);
            Assert.Equal("请检查网络连接是否正常", TipText());
        }
        finally
        {
            listener.Close();
            server.Start();
        }
    }
}
