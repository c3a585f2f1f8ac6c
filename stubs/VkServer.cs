// Stand-in for VK's servers (api.vk.com, oauth.vk.com, the validation page, the photos): a loopback HTTP
// server answering from VkServer/account.json (app id and secret, the user, friends, communities).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using com.playGenesis.VkUnityPlugin;
using com.playGenesis.VkUnityPlugin.MiniJSON;

namespace VkStandIn {
    public class VkServer {
        public string BaseUrl { get; private set; }
        public readonly int AppId;
        public readonly string Secret;
        public readonly long UserId;
        /// <summary>Community id -> member ids; groups.join adds to it.</summary>
        public readonly Dictionary<string, HashSet<long>> Groups = new ();
        /// <summary>Kept secure.addAppEvent calls, e.g. "user=1 activity=2 value=42".</summary>
        public readonly List<string> AppEvents = new ();

        static readonly string dir = Path.Combine (AppContext.BaseDirectory, "VkServer");
        readonly HttpListener listener = new ();
        readonly Dictionary<long, Dictionary<string, object>> users = new ();
        readonly List<long> friends;
        readonly HashSet<string> userTokens = new (), serviceTokens = new ();
        readonly Dictionary<long, string> pending = new ();
        readonly HashSet<long> validated = new ();
        int requestId;

        VkServer () {
            var a = (Dictionary<string, object>)Json.Deserialize (File.ReadAllText (Path.Combine (dir, "account.json")));
            AppId = (int)(long)a["app_id"];
            Secret = (string)a["secret"];
            UserId = AddUser (a["user"]);
            friends = ((List<object>)a["friends"]).Select (AddUser).ToList ();
            foreach (var g in (Dictionary<string, object>)a["groups"])
                Groups[g.Key] = ((List<object>)g.Value).Select (m => (long)m).ToHashSet ();
        }

        long AddUser (object o) {
            var u = (Dictionary<string, object>)o;
            users[(long)u["id"]] = u;
            return (long)u["id"];
        }

        /// <summary>Starts a server on a free 127.0.0.1 port and points the plugin (app id, API and OAuth addresses) at it, logged out.</summary>
        public static VkServer Start () {
            var s = new VkServer ();
            var probe = new TcpListener (IPAddress.Loopback, 0);
            probe.Start ();
            s.BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop ();
            s.listener.Prefixes.Add (s.BaseUrl);
            s.listener.Start ();
            new Thread (s.Loop) { IsBackground = true }.Start ();
            VkApi.VkSetts.VkAppId = s.AppId;
            VkApi.VkSetts.ApiUrl = s.BaseUrl + "method/";
            VkApi.VkSetts.OAuthUrl = s.BaseUrl;
            VkApi.CurrentToken = null;
            return s;
        }

        public void Stop () => listener.Close ();

        void Loop () {
            while (listener.IsListening)
                try {
                    var c = listener.GetContext ();
                    try {
                        Handle (c, c.Request.Url.AbsolutePath.TrimStart ('/'), c.Request.QueryString);
                    } catch (Exception e) {
                        Send (c, 500, e.Message);
                    }
                } catch (Exception) { }
        }

        void Handle (HttpListenerContext c, string path, NameValueCollection q) {
            if (path == "authorize" || path == "access_token") {
                // Unlike VK's OAuth, which goes through a login page in the browser, authorize
                // here issues a token for the account's user at once and checks only client_id.
                bool user = path == "authorize", ok = q["client_id"] == AppId.ToString ();
                if (!ok || !user && (q["client_secret"] != Secret || q["grant_type"] != "client_credentials"))
                    Send (c, 401, Serialize (new { error = "invalid_client", error_description = "client_id or client_secret is incorrect" }));
                else {
                    string token = Guid.NewGuid ().ToString ("N");
                    (user ? userTokens : serviceTokens).Add (token);
                    Send (c, 200, user ? Serialize (new { access_token = token, expires_in = 0, user_id = UserId }) : Serialize (new { access_token = token, expires_in = 0 }));
                }
            } else if (path == "validate" && long.TryParse (q["user_id"], out long uid) && pending.TryGetValue (uid, out var sid) && sid == q["sid"] && q["close"] != null) {
                pending.Remove (uid);
                validated.Add (uid);
                c.Response.Redirect (q["close"]);
                c.Response.Close ();
            } else if (path.StartsWith ("method/"))
                Send (c, 200, Method (path.Substring (7), q));
            else if (path.StartsWith ("photos/") && File.Exists (path = Path.Combine (dir, "photos", Path.GetFileName (path))))
                Send (c, 200, File.ReadAllBytes (path));
            else
                Send (c, 404, "Not found");
        }

        string Method (string m, NameValueCollection q) {
            string token = q["access_token"] ?? "";
            long uid = long.TryParse (q["user_id"], out long u) ? u : UserId;
            if (m == "secure.addAppEvent") {
                if (q["client_secret"] != Secret)
                    return Error (15, "Access denied: invalid client_secret");
                if (!serviceTokens.Contains (token))
                    return Error (5, "User authorization failed: invalid access_token");
                AppEvents.Add ("user=" + uid + " activity=" + q["activity_id"] + (q["value"] != null ? " value=" + q["value"] : ""));
                UnityEngine.Debug.Log ("VK server: app event " + AppEvents[^1]);
                return Response (1);
            }
            if (!userTokens.Contains (token))
                return Error (5, "User authorization failed: invalid access_token");
            bool photo = (q["fields"] ?? "").Contains ("photo_100");
            HashSet<long> group = null;
            if (m.StartsWith ("groups.") && !Groups.TryGetValue (q["group_id"] ?? "", out group))
                return Error (100, "Invalid group_id");
            switch (m) {
                case "users.get":
                    var ids = (q["user_ids"] ?? UserId.ToString ()).Split (',').Select (s => long.TryParse (s, out long i) ? i : 0).ToList ();
                    return ids.All (users.ContainsKey) ? Response (ids.Select (i => User (i, photo))) : Error (113, "Invalid user id");
                case "apps.getFriendsList":
                    int count = int.TryParse (q["count"], out int n) ? n : 5000, offset = int.TryParse (q["offset"], out int o) ? o : 0;
                    return Response (new { count = friends.Count, items = friends.Skip (offset).Take (count).Select (i => User (i, photo)) });
                case "groups.isMember":
                    return Response (group.Contains (uid) ? 1 : 0);
                case "groups.join":
                    group.Add (UserId);
                    return Response (1);
                case "apps.sendRequest":
                    if (!friends.Contains (uid))
                        return Error (15, "Access denied: the user is not a friend");
                    if (validated.Contains (uid))
                        return Response (++requestId);
                    pending[uid] = Guid.NewGuid ().ToString ("N");
                    return Error (17, "Validation required: please open redirect_uri in browser", BaseUrl + "validate?user_id=" + uid + "&sid=" + pending[uid]);
            }
            return Error (3, "Unknown method passed");
        }

        Dictionary<string, object> User (long id, bool photo) {
            var d = new Dictionary<string, object> (users[id]);
            if (photo)
                d["photo_100"] = BaseUrl + "photos/" + id + ".png";
            return d;
        }

        static string Serialize (object o) => JsonSerializer.Serialize (o);
        static string Response (object r) => Serialize (new { response = r });

        static string Error (int code, string msg, string redirect = null) {
            var e = new Dictionary<string, object> { ["error_code"] = code, ["error_msg"] = msg };
            if (redirect != null)
                e["redirect_uri"] = redirect;
            return Serialize (new { error = e });
        }

        static void Send (HttpListenerContext c, int status, string text) => Send (c, status, Encoding.UTF8.GetBytes (text));

        static void Send (HttpListenerContext c, int status, byte[] data) {
            c.Response.StatusCode = status;
            c.Response.OutputStream.Write (data);
            c.Response.Close ();
        }
    }
}
