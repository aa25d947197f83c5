// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB, AccessToken, the results): one local user, named by
// the setting ADV5_FACEBOOK_USER (e.g. "Ann Example"; no setting: the login is cancelled as if the dialog was closed),
// with friends from ADV5_FACEBOOK_FRIENDS ("Name1,Name2"; none by default). Graph calls answer from that user;
// payments are declined; app events are logged. Answers come on the next frame. The login is kept in the data folder
// (file facebook_user) and restored on Init; its session is invalid once the setting names another user or none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using SdkStandIn;
using UnityEngine;
using UnityEngine.StandIn;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

    public class Result : ILoginResult, IGraphResult, IPayResult
    {
        public string Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        public string RawResult { get; internal set; }
        public long ErrorCode { get; internal set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        private static string userName;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true,
            bool status = true, bool xfbml = false, bool frictionlessRequests = true, string authResponse = null,
            string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (File.Exists(LoginFile)) LogIn(File.ReadAllText(LoginFile));
            if (onInitComplete != null) NextFrame.Post(() => onInitComplete());
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook (stand-in): app activated");
        }

        public static void LogAppEvent(string logEvent)
        {
            Debug.Log("Facebook (stand-in): app event " + logEvent);
        }

        public static void LogPurchase(float logPurchase, string currency = null)
        {
            Debug.Log(string.Format("Facebook (stand-in): purchase {0} {1}", logPurchase, currency));
        }

        // Logs in the local user of the setting, or is cancelled when there is none.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var name = Environment.GetEnvironmentVariable("ADV5_FACEBOOK_USER");
            Result result;
            if (string.IsNullOrWhiteSpace(name))
            {
                result = new Result { Cancelled = true, RawResult = JsonConvert.SerializeObject(new { cancelled = true }) };
            }
            else
            {
                LogIn(name.Trim());
                var id = AccessToken.CurrentAccessToken.UserId;
                result = new Result
                {
                    RawResult = JsonConvert.SerializeObject(new
                    {
                        access_token = AccessToken.CurrentAccessToken.TokenString,
                        user_id = id,
                        permissions = permissions ?? Enumerable.Empty<string>()
                    })
                };
            }
            if (callback != null) NextFrame.Post(() => callback(result));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            userName = null;
            File.Delete(LoginFile);
        }

        private static string LoginFile
        {
            get { return Path.Combine(Folders.Persistent, "facebook_user"); }
        }

        private static void LogIn(string name)
        {
            userName = name;
            var id = UserId(name);
            AccessToken.CurrentAccessToken = new AccessToken { UserId = id, TokenString = "local-token-" + id };
            File.WriteAllText(LoginFile, name);
        }

        // Graph paths of the local user: "me" (or its id), "me/friends", "me/invitable_friends"; others are errors.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null,
            IDictionary<string, string> formData = null)
        {
            var result = Graph(query, method, formData);
            if (callback != null) NextFrame.Post(() => callback(result));
        }

        public static class Canvas
        {
            // There are no payments here: every payment is declined.
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
                int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
                FacebookDelegate<IPayResult> callback = null)
            {
                const long declined = 1353001;
                const string message = "The payment was declined: there are no payments here.";
                var result = new Result
                {
                    Error = message,
                    ErrorCode = declined,
                    RawResult = JsonConvert.SerializeObject(new { error_code = declined, error_message = message })
                };
                if (callback != null) NextFrame.Post(() => callback(result));
            }
        }

        private static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            var token = AccessToken.CurrentAccessToken;
            var path = query.Split('?')[0].Trim('/');
            var parts = path.Split('/');
            if (token == null)
            {
                return GraphError("An active access token must be used to query information about the current user.", 2500);
            }
            if (userName != (Environment.GetEnvironmentVariable("ADV5_FACEBOOK_USER") ?? "").Trim())
            {
                return GraphError("Error validating access token: The session has been invalidated.", 190);
            }
            var me = parts[0] == "me" || parts[0] == token.UserId;
            if (method == HttpMethod.GET && me && parts.Length == 1)
            {
                return new Result { RawResult = JsonConvert.SerializeObject(User(userName)) };
            }
            if (method == HttpMethod.GET && me && parts.Length == 2 && (parts[1] == "friends" || parts[1] == "invitable_friends"))
            {
                var friends = (Environment.GetEnvironmentVariable("ADV5_FACEBOOK_FRIENDS") ?? "")
                    .Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).Select(User).ToArray();
                return new Result
                {
                    RawResult = JsonConvert.SerializeObject(new { data = friends, paging = new { cursors = new { } } })
                };
            }
            if (method == HttpMethod.GET && parts.Length == 2 && parts[1] == "picture")
            {
                return GraphError("This user has no picture.", 100);
            }
            return GraphError("Unsupported " + method.ToString().ToLowerInvariant() + " request: /" + path, 100);
        }

        private static Dictionary<string, object> User(string name)
        {
            return new Dictionary<string, object>
            {
                { "id", UserId(name) },
                { "name", name },
                { "first_name", name.Split(' ')[0] },
                { "picture", new { data = new { url = "https://graph.facebook.com/" + UserId(name) + "/picture" } } }
            };
        }

        private static Result GraphError(string message, int code)
        {
            return new Result
            {
                Error = message,
                RawResult = JsonConvert.SerializeObject(new { error = new { message, type = "OAuthException", code } })
            };
        }

        // A stable numeric id for a name, shaped like Facebook's ids.
        private static string UserId(string name)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(name));
            return "1" + (BitConverter.ToUInt64(hash, 0) % 1000000000000000UL).ToString("D15");
        }
    }
}
