/*
 * Chooses which login provider to try next. Each enabled flag is checked in a fixed order and
 * skipped once its name is in UsedProvider, which the Anonymous provider appends to after a
 * successful login. Repeated calls therefore step through the enabled providers one at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Events;

namespace BeltaFen.PlayFab.Auth.Entity {

	/// <summary>
	/// Login provider
	/// </summary>
	[Serializable]
	public class LoginProvider
	{
		/// <summary>
		/// Holds provider names exactly as GetNextProvider returns them; once a name is here it is
		/// never returned again.
		/// </summary>
		public List<string> UsedProvider = new List<string>();
		public bool Anonymous = true;
		
		[Space(20)]
		public bool Facebook;
		public bool FacebookInstantGamesId;
		public bool GameCenter;
		public bool GoogleAccount;
		public bool Kongregate;
		public bool NintendoSwitchDeviceId;
		public bool Steam;
		public bool Twitch;
		public bool Xbox;
		
		/// <summary>
		/// Retrieve next provider
		/// </summary>
		public string GetNextProvider()
		{
			// The order of these checks is the priority. With the defaults only Anonymous is
			// enabled, so the first call returns "Anonymous" and, once it is recorded as used, the
			// next call returns null.
			if (Anonymous.Equals (true) && !UsedProvider.Contains ("Anonymous")) {
				return "Anonymous";
			}

			if (Facebook.Equals (true) && !UsedProvider.Contains ("Facebook")) {
				return "Facebook";
			}
			
			if (FacebookInstantGamesId.Equals (true) && !UsedProvider.Contains ("FacebookInstantGamesId")) {
				return "FacebookInstantGamesId";
			}
			
			if (GameCenter.Equals (true) && !UsedProvider.Contains ("GameCenter")) {
				return "GameCenter";
			}
			
			if (GoogleAccount.Equals (true) && !UsedProvider.Contains ("GoogleAccount")) {
				return "GoogleAccount";
			}
			
			if (Kongregate.Equals (true) && !UsedProvider.Contains ("Kongregate")) {
				return "Kongregate";
			}
			
			if (NintendoSwitchDeviceId.Equals (true) && !UsedProvider.Contains ("NintendoSwitchDeviceId")) {
				return "NintendoSwitchDeviceId";
			}
			
			if (Steam.Equals (true) && !UsedProvider.Contains ("Steam")) {
				return "Steam";
			}
			
			if (Twitch.Equals (true) && !UsedProvider.Contains ("Twitch")) {
				return "Twitch";
			}
			
			if (Xbox.Equals (true) && !UsedProvider.Contains ("Xbox")) {
				return "Xbox";
			}
			
			// Reached when every enabled provider has been used or none is enabled.
			return null;
		}
	}
}
