// Stand-in for the playGenesis VK Unity plugin (com.playGenesis.VkUnityPlugin) and its MiniJSON:
// the VK API client over HTTP, talking to the addresses in VkApi.VkSetts (the stand-in server: VkServer.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using com.playGenesis.VkUnityPlugin.MiniJSON;

namespace com.playGenesis.VkUnityPlugin {
    public class VkSettings {
        public int VkAppId;
        public string ApiUrl = "https://api.vk.com/method/", OAuthUrl = "https://oauth.vk.com/";
    }

    public class VKToken {
        public string access_token, user_id;
    }

    public class VKError {
        public string error_code, error_msg;
    }

    public class VKRequest {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public object[] data;
        public int attempt;
        public VKError error;
        public string response;
    }

    public class VKUser {
        public long id;
        public string first_name, last_name, photo_100;

        public static VKUser Deserialize (object o) {
            var d = (Dictionary<string, object>)o;
            return new VKUser { id = d.TryGetValue ("id", out var id) ? (long)id : 0, first_name = d.GetValueOrDefault ("first_name") as string,
                last_name = d.GetValueOrDefault ("last_name") as string, photo_100 = d.GetValueOrDefault ("photo_100") as string };
        }
    }

    static class Http {
        static readonly HttpClient client = new HttpClient (new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds (10) };

        public static int Get (string url, out string body, out string location) {
            location = null;
            try {
                using var resp = client.Send (new HttpRequestMessage (HttpMethod.Get, url));
                body = new System.IO.StreamReader (resp.Content.ReadAsStream ()).ReadToEnd ();
                location = resp.Headers.Location?.OriginalString;
                return (int)resp.StatusCode;
            } catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException) {
                body = e.Message;
                return 0;
            }
        }

        public static Dictionary<string, object> Object (string json) => Json.Deserialize (json) as Dictionary<string, object>;
        public static Dictionary<string, object> Error (string json) => Object (json)?.GetValueOrDefault ("error") as Dictionary<string, object>;
        public static string Join (string url, string query) => url + (url.Contains ('?') ? "&" : "?") + query;
    }

    public class VkApi {
        public static VkApi VkApiInstance = new ();
        public static VkSettings VkSetts = new ();
        public static VKToken CurrentToken;
        public event Action LoggedIn, LoggedOut;
        public bool IsUserLoggedIn => CurrentToken != null;

        /// <summary>Signs in the server's user (no real OAuth) and raises LoggedIn.</summary>
        public void Login () {
            Http.Get (VkSetts.OAuthUrl + "authorize?client_id=" + VkSetts.VkAppId, out var body, out _);
            var d = Http.Object (body);
            if (d == null || !d.ContainsKey ("access_token")) {
                Debug.LogError ("VK login failed: " + (d?.GetValueOrDefault ("error_description") ?? body));
                return;
            }
            CurrentToken = new VKToken { access_token = (string)d["access_token"], user_id = d["user_id"].ToString () };
            Raise (ref LoggedIn);
        }

        /// <summary>Forgets the token and raises LoggedOut.</summary>
        public void Logout () {
            CurrentToken = null;
            Raise (ref LoggedOut);
        }

        // Handlers of destroyed scene objects (an earlier scene's) are dropped, not called.
        static void Raise (ref Action ev) {
            foreach (Action h in ev?.GetInvocationList () ?? new Delegate[0])
                if (h.Target is UnityEngine.Object o && o == null)
                    ev -= h;
                else
                    h ();
        }

        /// <summary>Sends the request with the user's token and hands the answer (response, or error) to its callback.</summary>
        public void Call (VKRequest rq) {
            int status = Http.Get (Http.Join (VkSetts.ApiUrl + rq.url, "access_token=" + CurrentToken?.access_token + "&v=5.50"), out rq.response, out _);
            var e = status == 0 ? new Dictionary<string, object> { ["error_code"] = 0, ["error_msg"] = rq.response } : Http.Error (rq.response);
            rq.error = e == null ? null : new VKError { error_code = e.GetValueOrDefault ("error_code")?.ToString (), error_msg = e.GetValueOrDefault ("error_msg") as string };
            rq.CallBackFunction?.Invoke (rq);
        }
    }

    public class VkApiGetClientCredentialsFlow {
        public string access_token;

        /// <summary>Gets the app's service token by the client-credentials flow.</summary>
        public IEnumerator Get (string appId, string clientSecret) {
            var www = new WWW (VkApi.VkSetts.OAuthUrl + "access_token?client_id=" + appId + "&client_secret=" +
                Uri.EscapeDataString (clientSecret ?? "") + "&grant_type=client_credentials");
            yield return www;
            var d = Http.Object (www.text);
            if (d != null && d.ContainsKey ("access_token"))
                access_token = (string)d["access_token"];
            else
                Debug.LogError ("VK client credentials failed: " + (d?.GetValueOrDefault ("error_description") ?? www.error));
        }
    }

    public class GlobalErrorHandler {
        public static readonly GlobalErrorHandler Instance = new ();
        public readonly ErrorNotification Notification = new ();

        public class ErrorNotification {
            public void Notify (VKRequest rq) => Debug.Log ("VK error " + rq.error?.error_code + ": " + rq.error?.error_msg);
        }
    }

    public class WebViewRequest {
        public Action<WebViewRequest> CallbackAction;
        public string NavigateToUrl, CloseWhenNavigatedToUrl, Error;
    }

    public class WebView {
        public static readonly WebView Instance = new ();

        /// <summary>Opens the page; success (Error null) when it redirects to the close address.</summary>
        public void Add (WebViewRequest rq) {
            // Nothing is displayed here, unlike a real web view. One GET request without following
            // redirects stands in for the browser page, and its status and Location header decide
            // the outcome.
            int status = Http.Get (Http.Join (rq.NavigateToUrl, "close=" + Uri.EscapeDataString (rq.CloseWhenNavigatedToUrl ?? "")), out var body, out var location);
            rq.Error = status / 100 == 3 && location == rq.CloseWhenNavigatedToUrl ? null : status == 0 ? body : "Page did not close (HTTP " + status + ")";
            rq.CallbackAction?.Invoke (rq);
        }
    }

    public static class Utilities {
        /// <summary>The redirect_uri of a VK error answer.</summary>
        public static string ParseConfirmationUrl (string response) => Http.Error (response)?.GetValueOrDefault ("redirect_uri") as string;
    }
}

namespace com.playGenesis.VkUnityPlugin.MiniJSON {
    public static class Json {
        /// <summary>Objects as Dictionary&lt;string,object&gt;, arrays as List&lt;object&gt;, whole numbers as long; null when not JSON.</summary>
        public static object Deserialize (string json) {
            try {
                using var doc = JsonDocument.Parse (json ?? "");
                return Convert (doc.RootElement);
            } catch (JsonException) {
                return null;
            }
        }

        static object Convert (JsonElement e) => e.ValueKind switch {
            JsonValueKind.Object => e.EnumerateObject ().ToDictionary (p => p.Name, p => Convert (p.Value)),
            JsonValueKind.Array => e.EnumerateArray ().Select (Convert).ToList (),
            JsonValueKind.String => e.GetString (),
            JsonValueKind.Number => e.TryGetInt64 (out long n) ? (object)n : e.GetDouble (),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null
        };
    }
}

// The scripts also name it as MiniJSON.Json (the Unity project's global MiniJSON).
namespace MiniJSON {
    public static class Json {
        public static object Deserialize (string json) => com.playGenesis.VkUnityPlugin.MiniJSON.Json.Deserialize (json);
    }
}
