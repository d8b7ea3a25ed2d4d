// Stand-in for the game's server (no real server here): a small HttpListener on 127.0.0.1 that answers the actions GameDispatch registers from its own in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// GET http://127.0.0.1:port/?action=...&amp;name=value answers JSON {"action":..,"error_code":..,...}:
    /// currentTime (time), getRankInfo / sendScore (rank, list), modifyName (name or msg),
    /// exchange (code, msg, items). Scores, names and used codes live as long as this object.
    /// </summary>
    public class Server
    {
        private class Player
        {
            public string device_id;
            public string name = "";
            public int score;
            public int image_id;
        }

        // Exchange codes of this stand-in and the items they give ({"<baseId>":"<num>"}; 1 diamond, 2 gold, 3 stamina).
        private static readonly Dictionary<string, Dictionary<string, string>> Codes = new Dictionary<string, Dictionary<string, string>>
        {
            { "GOLD1000", new Dictionary<string, string> { { "2", "1000" } } },
            { "DIAMOND50", new Dictionary<string, string> { { "1", "50" } } },
            { "NEWPLAYER", new Dictionary<string, string> { { "1", "20" }, { "2", "500" }, { "3", "5" } } },
        };

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly object lock_ = new object();
        private readonly Dictionary<string, Player> players_ = new Dictionary<string, Player>();
        private readonly List<Player> order_ = new List<Player>();
        private readonly HashSet<string> usedCodes_ = new HashSet<string>();
        private HttpListener listener_;

        public int Port { get; private set; }

        /// <summary>Port from StreamingAssets/settings.json ("server_port") beside the running program.</summary>
        public Server() : this(ReadPort()) { }

        public Server(int port)
        {
            Port = port;
        }

        public void Start()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            listener_ = listener;
            Thread thread = new Thread(() => Loop(listener));
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            if (listener_ == null)
                return;
            listener_.Close();
            listener_ = null;
        }

        private static int ReadPort()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "settings.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                return doc.RootElement.GetProperty("server_port").GetInt32();
        }

        private void Loop(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closes the listener, which makes GetContext throw, and that ends this
                    // background thread; any other failure of GetContext also ends it.
                    return; // stopped
                }
                try
                {
                    byte[] body = Encoding.UTF8.GetBytes(Answer(ReadQuery(context.Request.RawUrl)));
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private static Dictionary<string, string> ReadQuery(string rawUrl)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            int start = rawUrl.IndexOf('?');
            if (start < 0)
                return query;
            foreach (string pair in rawUrl.Substring(start + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                // '+' becomes a space before unescaping, so "a+b" reads "a b" while "a%2Bb" keeps
                // its plus; when a name repeats, its last value wins.
                query[Uri.UnescapeDataString(name)] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return query;
        }

        private string Answer(Dictionary<string, string> query)
        {
            string action = Get(query, "action");
            Dictionary<string, object> reply = new Dictionary<string, object>();
            reply["action"] = action;
            reply["error_code"] = 0;
            lock (lock_)
            {
                switch (action)
                {
                    case "currentTime":
                        reply["time"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        break;
                    case "getRankInfo":
                        AddRanks(reply, Get(query, "device_id"));
                        break;
                    case "sendScore":
                        SendScore(query, reply);
                        break;
                    case "modifyName":
                        ModifyName(query, reply);
                        break;
                    case "exchange":
                        Exchange(query, reply);
                        break;
                    default:
                        reply["error_code"] = 1;
                        reply["msg"] = "unknown action";
                        break;
                }
            }
            return JsonSerializer.Serialize(reply, JsonOptions);
        }

        private static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        private Player GetPlayer(string deviceId)
        {
            Player player;
            if (!players_.TryGetValue(deviceId, out player))
            {
                player = new Player { device_id = deviceId };
                players_[deviceId] = player;
                order_.Add(player);
            }
            return player;
        }

        private void SendScore(Dictionary<string, string> query, Dictionary<string, object> reply)
        {
            string deviceId = Get(query, "device_id");
            int score, imageId;
            if (deviceId == "" || !int.TryParse(Get(query, "score"), out score))
            {
                reply["error_code"] = 1;
                reply["msg"] = "device_id and score needed";
                return;
            }
            // GetPlayer creates the player the first time the device is seen. Because the score
            // starts at 0, a sent score of 0 or less leaves the player out of AddRanks' list.
            Player player = GetPlayer(deviceId);
            // The best score counts; the name and avatar are the latest sent.
            player.score = Math.Max(player.score, score);
            if (Get(query, "name") != "")
                player.name = Get(query, "name");
            if (int.TryParse(Get(query, "image_id"), out imageId))
                player.image_id = imageId;
            AddRanks(reply, deviceId);
        }

        /// <summary>"rank": the caller's place (0 = not ranked); "list": every ranked row, best first.</summary>
        private void AddRanks(Dictionary<string, object> reply, string deviceId)
        {
            // OrderByDescending is stable, so equal scores keep the first-seen order of order_: if
            // A was seen before B and both have 50, A gets rank 1 and B gets rank 2.
            List<Player> ranked = order_.Where(p => p.score > 0).OrderByDescending(p => p.score).ToList();
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            int rank = 0;
            for (int i = 0; i < ranked.Count; i++)
            {
                Player p = ranked[i];
                if (p.device_id == deviceId)
                    rank = i + 1;
                list.Add(new Dictionary<string, object>
                {
                    { "name", p.name }, { "device_id", p.device_id }, { "score", p.score },
                    { "image_id", p.image_id }, { "rank", i + 1 },
                });
            }
            reply["rank"] = rank;
            reply["list"] = list;
        }

        private void ModifyName(Dictionary<string, string> query, Dictionary<string, object> reply)
        {
            string deviceId = Get(query, "device_id");
            string name = Get(query, "name").Trim();
            if (deviceId == "" || name == "")
            {
                reply["error_code"] = 1;
                reply["msg"] = "名字不能为空";
                return;
            }
            if (order_.Any(p => p.name == name && p.device_id != deviceId))
            {
                reply["error_code"] = 2;
                reply["msg"] = "名字已被使用";
                return;
            }
            GetPlayer(deviceId).name = name;
            reply["name"] = name;
        }

        private void Exchange(Dictionary<string, string> query, Dictionary<string, object> reply)
        {
            // The code is trimmed and upper-cased, so " gold1000" matches GOLD1000. usedCodes_ is
            // shared by every device, so each code pays out once while this object lives. Every
            // outcome keeps error_code 0 and puts the result in "code".
            string code = Get(query, "code").Trim().ToUpperInvariant();
            Dictionary<string, string> items;
            if (!Codes.TryGetValue(code, out items))
            {
                reply["code"] = 10001;
                reply["msg"] = "兑换码不存在";
            }
            else if (!usedCodes_.Add(code))
            {
                reply["code"] = 10002;
                reply["msg"] = "兑换码已被使用";
            }
            else
            {
                reply["code"] = 10000;
                reply["msg"] = "兑换成功";
                reply["items"] = items;
            }
        }
    }
}
