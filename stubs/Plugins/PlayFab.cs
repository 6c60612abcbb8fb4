// Stand-in for the PlayFab Unity SDK (client API, models, SimpleJson's JsonObject): an in-process
// stand-in of the game's PlayFab title. The host or a test fills PlayFabServer; answers come on a later frame.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;
using PlayFab.Json;
using PluginStandIns;

namespace PlayFab
{
    /// <summary>The stand-in server's store (host/test-facing).</summary>
    public static class PlayFabServer
    {
        /// <summary>Titles the server knows: title id → title data.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Titles = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>Cloud script functions by name; getUTC answers the current UTC milliseconds.</summary>
        public static readonly Dictionary<string, Func<object>> CloudScript = new Dictionary<string, Func<object>>();
        /// <summary>Each queued error answers one next call through its error callback.</summary>
        public static readonly Queue<PlayFabError> FailNext = new Queue<PlayFabError>();
        static readonly HashSet<string> accounts = new HashSet<string>();
        internal static string loggedInTitle;

        static PlayFabServer() { Reset(); }

        public static void Reset()
        {
            Titles.Clear(); FailNext.Clear(); accounts.Clear(); loggedInTitle = null;
            CloudScript.Clear();
            CloudScript["getUTC"] = () => new JsonObject { ["messageValue"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        }

        internal static void Answer<T>(Func<T> work, Action<T> onResult, Action<PlayFabError> onError)
        {
            // A queued error is taken before the work runs, so a failed call changes nothing here:
            // for example, no account is created. Success or error reaches its callback one frame
            // later, not after a network round trip as in the SDK.
            PlayFabError error = FailNext.Count > 0 ? FailNext.Dequeue() : null;
            T result = default(T);
            if (error == null)
                try { result = work(); }
                catch (Failure e) { error = e.Error; }
            Later.Run(() => { if (error != null) onError?.Invoke(error); else onResult?.Invoke(result); });
        }

        class Failure : Exception { public PlayFabError Error; }

        internal static T Fail<T>(PlayFabErrorCode code, string message) { throw new Failure { Error = new PlayFabError { Error = code, ErrorMessage = message } }; }

        internal static LoginResult Login(string customId, bool create)
        {
            string title = PlayFabSettings.staticSettings.TitleId;
            if (string.IsNullOrEmpty(title) || !Titles.ContainsKey(title))
                return Fail<LoginResult>(PlayFabErrorCode.InvalidTitleId, "Invalid title id: " + title);
            string key = title + "/" + customId;
            if (!accounts.Contains(key) && !create)
                return Fail<LoginResult>(PlayFabErrorCode.AccountNotFound, "User not found");
            accounts.Add(key);
            loggedInTitle = title;
            // For the same title and custom id, the id is always the first 8 bytes of the SHA-256
            // hash of "title/customId", written as 16 hex digits. The real service assigns PlayFab
            // ids itself.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return new LoginResult { PlayFabId = Convert.ToHexString(hash, 0, 8) };
        }

        internal static Dictionary<string, string> TitleData()
        {
            if (loggedInTitle == null || !Titles.ContainsKey(loggedInTitle))
                return Fail<Dictionary<string, string>>(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            return Titles[loggedInTitle];
        }
    }

    public class PlayFabApiSettings
    {
        public string TitleId;
    }

    public static class PlayFabSettings
    {
        public static readonly PlayFabApiSettings staticSettings = new PlayFabApiSettings();
    }

    public enum PlayFabErrorCode { Unknown, InvalidTitleId, AccountNotFound, NotAuthenticated, CloudScriptNotFound, ServiceUnavailable }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport() { return Error + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Answer(() => PlayFabServer.Login(request.CustomId, request.CreateAccount), resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Answer(() =>
            {
                var data = new Dictionary<string, string>();
                foreach (var pair in PlayFabServer.TitleData())
                    if (request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(pair.Key))
                        data[pair.Key] = pair.Value;
                return new GetTitleDataResult { Data = data };
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Answer(() =>
            {
                PlayFabServer.TitleData();
                Func<object> function;
                if (!PlayFabServer.CloudScript.TryGetValue(request.FunctionName, out function))
                    return PlayFabServer.Fail<ExecuteCloudScriptResult>(PlayFabErrorCode.CloudScriptNotFound, "No function named " + request.FunctionName);
                return new ExecuteCloudScriptResult { FunctionResult = function() };
            }, resultCallback, errorCallback);
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
    }

    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
    }
}

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object> { }
}
