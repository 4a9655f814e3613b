/*
 * Init stores the two callbacks that every later result reports through, so it must run before
 * Link, Unlink or SilenceUpdate. Link goes through LogIn, which initialises the Facebook SDK if
 * needed and then asks for public_profile; only a usable token reaches the backend link call.
 * Unlink skips Facebook and only clears the backend link and the saved entry.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;

namespace BeltaFen.PlayFab.Provider.Link
{
    /// <summary>
    /// Links the Facebook account to the logged player: Facebook log-in, then the token is linked
    /// on the backend and kept with Settings.LinkAccont.
    /// </summary>
    public class Facebook
    {
        protected Action success_event;
        protected Action<object> error_event;

        public Facebook Init(Action _success, Action<object> _error)
        {
            this.success_event = _success;
            this.error_event = _error;
            return this;
        }

        public Facebook Link()
        {
            LogIn(token =>
            {
                PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest() {
                    AccessToken = token,
                    ForceLink = true
                }, result =>
                {
                    // Saved only after the backend accepts the link, so a failed link leaves the
                    // stored token as it was.
                    AuthManager.Instance.Settings.LinkAccont.Set("Facebook", token);
                    this.success_event();
                }, OnError);
            });
            return this;
        }

        public Facebook Unlink()
        {
            PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), result =>
            {
                AuthManager.Instance.Settings.LinkAccont.Unlink("Facebook");
                this.success_event();
            }, OnError);
            return this;
        }

        /// <summary>
        /// Links again with a fresh token, for an account that was linked before.
        /// </summary>
        public Facebook SilenceUpdate()
        {
            return Link();
        }

        private void LogIn(Action<string> _then)
        {
            if (!FB.IsInitialized)
            {
                // LogIn runs again once the SDK reports it is ready, so the log-in request never
                // reaches an uninitialised SDK.
                FB.Init(() => LogIn(_then));
                return;
            }

            FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, result =>
            {
                // A cancelled log-in or a missing token also counts as an error; Error may then be
                // null or empty, and the error callback gets it as it is.
                if (!string.IsNullOrEmpty(result.Error) || result.Cancelled || result.AccessToken == null)
                {
                    this.error_event(result.Error);
                    return;
                }

                _then(result.AccessToken.TokenString);
            });
        }

        private void OnError(PlayFabError _error)
        {
            this.error_event(_error);
        }
    }
}
