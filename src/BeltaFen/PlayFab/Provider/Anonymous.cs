/*
 * Logs in with the device's unique identifier through the Android device-ID call, creating the
 * account if needed and requesting the player profile under the constraints in
 * AuthManager.Instance's settings. Init must run before Login, because both results are reported
 * through the callbacks it stores.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace BeltaFen.PlayFab.Provider {
	/// <summary>
	/// Anonymous user provider
	/// </summary>
	public class Anonymous : ILoginProvider
	{
		/// Complete event
		protected Action<LoginResult> complete_event;

		/// Error event
		protected Action<PlayFabError> error_event;

		/// <summary>
		/// Init
		/// </summary>
		public ILoginProvider Init(Action<LoginResult> _complete, Action<PlayFabError> _error)
		{
			this.complete_event = _complete;
			this.error_event = _error;
			return this;
		}

		/// <summary>
		/// Login
		/// </summary>
		public ILoginProvider Login()
		{
			PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest() {
				AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
				CreateAccount = true,
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams() {
					ProfileConstraints = AuthManager.Instance.Settings.RequestAccessUserProfile,
					GetPlayerProfile = true,
				}
			}, OnCompleted, OnError);
			
			return this;
		}
		
		/// <summary>
		/// login callBack
		/// </summary>
		public void OnCompleted(LoginResult result)
		{

			// Marks Anonymous as used so GetNextProvider will not offer it again; the check
			// prevents duplicate entries.
			if (!AuthManager.Instance.Settings.LoginProvider.UsedProvider.Contains ("Anonymous")) {
				AuthManager.Instance.Settings.LoginProvider.UsedProvider.Add ("Anonymous");
			}
			
			// A new account is given a display name first, and completion is reported only after
			// the profile update chain finishes. A failed name call goes to the error callback.
			if (result.NewlyCreated) { 
				UserProfile.SetDisplayName("New Player", delegate() {
					UserProfile.UpdateUntilIsCompleted(10, delegate() {
						this.complete_event.Invoke(result);
					});
				}, this.error_event);				
				return;
			}

			// An existing account reuses the profile returned with the login.
			UserProfile.Update(result.InfoResultPayload.PlayerProfile);
			this.complete_event.Invoke(result);
		}

		/// <summary>
		/// On Login Error
		/// </summary>
		public void OnError(PlayFabError error)
		{
			this.error_event.Invoke(error);
		}
	}
}
