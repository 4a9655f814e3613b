// Stand-in for the PlayFab client SDK (Microsoft's game back-end service; not on this machine): an
// in-memory service. Accounts by Android device id (the first login with CreateAccount makes one), display
// names, statistics and Facebook links. Calls before login fail with NotAuthenticated. Every answer
// comes on a later frame through Engine.Later, never inside the call.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Unknown = 1, InvalidParams = 1000, AccountNotFound = 1001, NotAuthenticated = 1074,
        AccountAlreadyLinked = 1011, LinkedAccountAlreadyClaimed = 1012, AccountNotLinked = 1014, InvalidFacebookToken = 1013
    }

    public class PlayFabError
    {
        public int HttpCode = 400;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string GenerateErrorReport() => ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public string Id, DisplayName, FacebookToken;
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        static readonly Dictionary<string, Account> byDevice = new Dictionary<string, Account>();
        static readonly Dictionary<string, Account> byId = new Dictionary<string, Account>();
        static Account current;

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
            public Failure(PlayFabErrorCode code, string message) { Error = new PlayFabError { Error = code, ErrorMessage = message }; }
        }

        // The account logged in when the call was made; fails later if there was none.
        static Func<Account> Session()
        {
            var a = current;
            return () => a ?? throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
        }

        static PlayerProfileModel Profile(Account a) => new PlayerProfileModel { PlayerId = a.Id, DisplayName = a.DisplayName };

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Answer(() =>
            {
                if (string.IsNullOrEmpty(request.AndroidDeviceId)) throw new Failure(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
                bool created = false;
                if (!byDevice.TryGetValue(request.AndroidDeviceId, out var a))
                {
                    if (request.CreateAccount != true) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                    a = new Account { Id = (0x5A17E000000000 + byId.Count + 1).ToString("X16") };
                    byDevice[request.AndroidDeviceId] = a; byId[a.Id] = a; created = true;
                }
                current = a;
                var info = request.InfoRequestParameters;
                return new LoginResult
                {
                    PlayFabId = a.Id, NewlyCreated = created, SessionTicket = a.Id + "-session",
                    InfoResultPayload = info == null ? null : new GetPlayerCombinedInfoResultPayload { PlayerProfile = info.GetPlayerProfile ? Profile(a) : null }
                };
            }, resultCallback, errorCallback);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var s = Session();
            Answer(() =>
            {
                var a = s();
                if (string.IsNullOrEmpty(request.DisplayName)) throw new Failure(PlayFabErrorCode.InvalidParams, "DisplayName is required");
                a.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = a.DisplayName };
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var s = Session();
            Answer(() =>
            {
                var a = s();
                if (request.PlayFabId != null && !byId.TryGetValue(request.PlayFabId, out a)) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                return new GetPlayerProfileResult { PlayerProfile = Profile(a) };
            }, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var s = Session();
            Answer(() =>
            {
                var a = s();
                if (request.Statistics == null || request.Statistics.Count == 0) throw new Failure(PlayFabErrorCode.InvalidParams, "Statistics are required");
                foreach (var u in request.Statistics) a.Statistics[u.StatisticName] = u.Value;
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var s = Session();
            Answer(() =>
            {
                var a = s();
                if (string.IsNullOrEmpty(request.AccessToken)) throw new Failure(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
                if (a.FacebookToken != null && a.FacebookToken != request.AccessToken) throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another Facebook account");
                foreach (var other in byId.Values)
                    if (other != a && other.FacebookToken == request.AccessToken)
                    {
                        if (request.ForceLink != true) throw new Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is already linked to another player");
                        other.FacebookToken = null;
                    }
                a.FacebookToken = request.AccessToken;
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var s = Session();
            Answer(() =>
            {
                var a = s();
                if (a.FacebookToken == null) throw new Failure(PlayFabErrorCode.AccountNotLinked, "No Facebook account is linked");
                a.FacebookToken = null;
                return new UnlinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }
    }
}

namespace PlayFab.ClientModels
{
    public class PlayerProfileViewConstraints { public bool ShowDisplayName; }
    public class PlayerProfileModel { public string PlayerId, DisplayName; }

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
        public string PlayFabId, SessionTicket;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class GetPlayerProfileRequest { public string PlayFabId; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public class LinkFacebookAccountResult { }
    public class UnlinkFacebookAccountRequest { }
    public class UnlinkFacebookAccountResult { }
}
