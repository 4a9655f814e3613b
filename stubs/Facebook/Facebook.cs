// Stand-in for the Facebook SDK for Unity (not on this machine): FB.Init and a log-in that always
// succeeds once initialised, with an access token made from the device id. Answers come on a later
// frame through Engine.Later, never inside the call.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { string Error { get; } bool Cancelled { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
            => Engine.Later(() => { IsInitialized = true; onInitComplete?.Invoke(); });

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            bool ready = IsInitialized;
            Engine.Later(() =>
            {
                var r = new LoginResult();
                if (!ready) r.Error = "FB.Init() has not been called";
                else
                {
                    byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes("facebook:" + SystemInfo.deviceUniqueIdentifier));
                    r.AccessToken = AccessToken.CurrentAccessToken = new AccessToken
                    {
                        TokenString = "EAA" + Convert.ToHexString(h),
                        UserId = (BitConverter.ToUInt64(h, 0) % 1000000000000000UL + 100000000000000UL).ToString()
                    };
                }
                callback?.Invoke(r);
            });
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;
    }
}
