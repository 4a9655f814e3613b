// Stand-in for the PlayFab client SDK (Microsoft's game back-end service; not on this machine): a
// local service. Accounts by Android device id (the first login makes one), display names,
// statistics and Facebook links, kept in a JSON file at PlayFabClientAPI.FilePath (env PLAYFAB_PATH, else
// playfab.json in the current directory), read on the first login (again after FilePath is set) and written
// on every change. The login itself is not kept. Calls before login fail. Every answer comes on a later
// frame through Engine.Later, never inside the call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Only ErrorMessage is kept here; the SDK's error also carries an Error code, an HttpCode and
    /// GenerateErrorReport.
    /// </summary>
    public class PlayFabError
    {
        public string ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public string Id, DisplayName, FacebookToken;
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        // The file's form: each device's account id, and the accounts.
        class Saved
        {
            public Dictionary<string, string> Devices;
            public List<Account> Accounts;
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static string path = Environment.GetEnvironmentVariable("PLAYFAB_PATH") ?? "playfab.json";
        static bool loaded;
        static readonly Dictionary<string, Account> byDevice = new Dictionary<string, Account>();
        static readonly Dictionary<string, Account> byId = new Dictionary<string, Account>();
        static Account current;

        // Another server: its accounts are read on the next login, and no one is logged in.
        public static string FilePath { get => path; set { path = value; loaded = false; current = null; } }

        static void Load()
        {
            if (loaded) return;
            byDevice.Clear(); byId.Clear();
            if (File.Exists(path) && new FileInfo(path).Length > 0)
            {
                var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(path), options);
                foreach (var a in saved.Accounts) byId[a.Id] = a;
                foreach (var d in saved.Devices) byDevice[d.Key] = byId[d.Value];
            }
            loaded = true;
        }

        static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(new Saved
        {
            Devices = byDevice.ToDictionary(d => d.Key, d => d.Value.Id),
            Accounts = byId.Values.ToList()
        }, options));

        public static bool IsClientLoggedIn() => current != null;

        // Logs the client out; the accounts stay.
        public static void ForgetAllCredentials() => current = null;

        static void Answer<T>(Func<T> work, Action<T> ok, Action<PlayFabError> fail) => Engine.Later(() =>
        {
            T r;
            try { r = work(); }
            catch (Failure f) { fail?.Invoke(f.Error); return; }
            ok?.Invoke(r);
        });

        class Failure : Exception
        {
            public readonly PlayFabError Error;
            public Failure(string message) { Error = new PlayFabError { ErrorMessage = message }; }
        }

        // Works on the account logged in when the call was made; fails later if there was none.
        static void AnswerLoggedIn<T>(Func<Account, T> work, Action<T> ok, Action<PlayFabError> fail)
        {
            var a = current;
            Answer(() => work(a ?? throw new Failure("Must be logged in to call this method")), ok, fail);
        }

        static PlayerProfileModel Profile(Account a) => new PlayerProfileModel { DisplayName = a.DisplayName };

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Answer(() =>
            {
                Load();
                bool created = false;
                // The account is made whatever request.CreateAccount says; the real service makes
                // one only when CreateAccount is true and otherwise fails with an
                // account-not-found error.
                if (!byDevice.TryGetValue(request.AndroidDeviceId, out var a))
                {
                    a = new Account { Id = (0x5A17E000000000 + byId.Count + 1).ToString("X16") };
                    byDevice[request.AndroidDeviceId] = a; byId[a.Id] = a; created = true;
                    Save();
                }
                current = a;
                // The profile comes back whatever InfoRequestParameters asks; the real service
                // fills only the parts requested, so PlayerProfile is there only with
                // GetPlayerProfile set.
                return new LoginResult
                {
                    NewlyCreated = created,
                    InfoResultPayload = new GetPlayerCombinedInfoResultPayload { PlayerProfile = Profile(a) }
                };
            }, resultCallback, errorCallback);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
            => AnswerLoggedIn(a =>
            {
                a.DisplayName = request.DisplayName;
                Save();
                return new UpdateUserTitleDisplayNameResult();
            }, resultCallback, errorCallback);

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
            => AnswerLoggedIn(a => new GetPlayerProfileResult { PlayerProfile = Profile(a) }, resultCallback, errorCallback);

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
            => AnswerLoggedIn(a =>
            {
                // Each value simply replaces the stored one; the real service applies the
                // statistic's aggregation method, such as Max or Sum, set for the title.
                foreach (var u in request.Statistics) a.Statistics[u.StatisticName] = u.Value;
                Save();
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
            => AnswerLoggedIn(a =>
            {
                // The game always forces the link: another account holding the token loses it.
                foreach (var other in byId.Values)
                    if (other != a && other.FacebookToken == request.AccessToken) other.FacebookToken = null;
                // The token is taken as given; the real service checks it with Facebook and fails
                // on an invalid one.
                a.FacebookToken = request.AccessToken;
                Save();
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
            => AnswerLoggedIn(a =>
            {
                if (a.FacebookToken == null) throw new Failure("No Facebook account is linked");
                a.FacebookToken = null;
                Save();
                return new UnlinkFacebookAccountResult();
            }, resultCallback, errorCallback);
    }
}

namespace PlayFab.ClientModels
{
    public class PlayerProfileViewConstraints { }
    /// <summary>
    /// Only DisplayName here; the SDK's model has more fields, such as PlayerId.
    /// </summary>
    public class PlayerProfileModel { public string DisplayName; }

    public class GetPlayerCombinedInfoRequestParams { public bool GetPlayerProfile; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetPlayerCombinedInfoResultPayload { public PlayerProfileModel PlayerProfile; }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }
    public class LoginResult
    {
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { }

    public class GetPlayerProfileRequest { }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public class LinkFacebookAccountResult { }
    public class UnlinkFacebookAccountRequest { }
    public class UnlinkFacebookAccountResult { }
}
