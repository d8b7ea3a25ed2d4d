// Stand-in for the Unity engine's Android bridge (no Unity runs here): the phone's activity records each call and
// answers as the phone SDK would, by SendMessage to the "PluginResponse" object on a later frame; after the channel id
// it sends what the SDK sends by itself (ClassifyDefaultInfo, SetExitFlag) as settings.json configures it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { AndroidStandIn.OnCall(this, "Call", methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidStandIn.OnCall(this, "CallStatic", methodName, args); }
        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)AndroidStandIn.Activity;
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Host side of the phone: call log, and the test's switch to make one purchase pay.</summary>
    public static class AndroidStandIn
    {
        /// <summary>Every call: "Call:Method(arg1,arg2)" or "CallStatic:Method(...)".</summary>
        public static readonly List<string> Calls = new List<string>();
        /// <summary>Name of the GameObject the answers are sent to.</summary>
        public const string ResponseObject = "PluginResponse";

        internal static readonly AndroidJavaObject Activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        static bool s_payNext;
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>The next onPurchase answers PurchaseSuc("&lt;id&gt;") instead of PurchaseFail("unpaid") (once).</summary>
        public static void PayNextPurchase() { s_payNext = true; }

        internal static void ResetStandIn() { lock (Calls) Calls.Clear(); s_payNext = false; }

        internal static void OnCall(AndroidJavaObject target, string kind, string method, object[] args)
        {
            args = args ?? new object[0];
            var parts = new List<string>();
            foreach (object a in args) parts.Add(Convert.ToString(a, CultureInfo.InvariantCulture));
            string line = kind + ":" + method + "(" + string.Join(",", parts) + ")";
            lock (Calls) Calls.Add(line);
            Debug.Log("[android] " + line);
            if (target != Activity) return;

            switch (method)
            {
                case "onPurchase":
                    if (s_payNext)
                    {
                        s_payNext = false;
                        Answer("PurchaseSuc", args.Length > 4 ? Convert.ToString(args[4], CultureInfo.InvariantCulture) : "");
                    }
                    else Answer("PurchaseFail", "unpaid");
                    break;
                case "GetOwnChannelId":
                    Answer("ClassifyChannelId", "0");
                    using (JsonDocument doc = Settings())
                    {
                        Answer("ClassifyDefaultInfo", doc.RootElement.GetProperty("sdk_default_info").GetString());
                        if (doc.RootElement.GetProperty("sdk_exit_flag").GetBoolean()) Answer("SetExitFlag", "");
                    }
                    break;
                case "ExitGame":
                    Answer("OnExit", "");
                    break;
                case "ExchangeCDKey":
                    string code = args.Length > 0 ? Convert.ToString(args[0], CultureInfo.InvariantCulture) : "";
                    string imei = args.Length > 1 ? Convert.ToString(args[1], CultureInfo.InvariantCulture) : "";
                    string url = ServerUrl() + "/?action=exchange&code=" + Uri.EscapeDataString(code) + "&imei=" + Uri.EscapeDataString(imei);
                    Task.Run(async () =>
                    {
                        try { Answer("ExchangeResult", await s_http.GetStringAsync(url)); }
                        catch (Exception e) { Answer("ExchangeError", e.Message); }
                    });
                    break;
            }
        }

        /// <summary>The game's settings.json: the SDK is configured with the server address and with what it sends by itself.</summary>
        static JsonDocument Settings() { return JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "settings.json"))); }

        /// <summary>The game server's address, from the settings.</summary>
        static string ServerUrl()
        {
            using (JsonDocument doc = Settings())
                return "http://" + doc.RootElement.GetProperty("server_host").GetString() + ":" + doc.RootElement.GetProperty("server_port").GetInt32();
        }

        /// <summary>Delivers UnitySendMessage(PluginResponse, method, msg) on the next Step.</summary>
        static void Answer(string method, string msg)
        {
            EngineLoop.Post(() =>
            {
                GameObject go = GameObject.Find(ResponseObject);
                if (go == null) { Debug.LogWarning("[android] no " + ResponseObject + " object for " + method); return; }
                go.SendMessage(method, msg);
            });
        }
    }
}
