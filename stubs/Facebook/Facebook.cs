// Stand-in for the Facebook SDK for Unity (not on this machine): FB.Init and a log-in that always
// succeeds (the game initialises first), with an access token made from the device id. Answers come on
// a later frame through Engine.Later, never inside the call.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { string Error { get; } bool Cancelled { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

    public class AccessToken
    {
        public string TokenString { get; internal set; }
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; }
        public bool Cancelled { get; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
            => Engine.Later(() => { IsInitialized = true; onInitComplete?.Invoke(); });

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
            => Engine.Later(() =>
            {
                byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes("facebook:" + SystemInfo.deviceUniqueIdentifier));
                var token = new AccessToken { TokenString = "EAA" + Convert.ToHexString(h) };
                callback?.Invoke(new LoginResult { AccessToken = token });
            });
    }
}
