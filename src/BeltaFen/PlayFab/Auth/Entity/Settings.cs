using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using BeltaFen.PlayFab.Leaderboard.Entity;

namespace BeltaFen.PlayFab.Auth.Entity {
	/// <summary>
	/// Setting
	/// </summary>
	[Serializable]
	public class Settings
	{
		/// <summary>
		/// Crypto Key
		/// </summary>
		public string CloudScriptCryptoKey = string.Empty;
		
		/// <summary>
		/// Auto Login
		/// </summary>
		public bool AutoLogin = true;

		/// <summary>
		/// Accont Provider
		/// </summary>
		[HideInInspector]
		public LoginProvider LoginProvider = new LoginProvider();

		/// <summary>
		/// Link Account
		/// </summary>
		[Space(20)]
		public LinkProvider LinkAccont = new LinkProvider();
		
		/// <summary>
		/// Define user profile view
		/// </summary>
		[Space(20)]
		public PlayerProfileViewConstraints RequestAccessUserProfile = new PlayerProfileViewConstraints();
		
		/// <summary>
		/// Leaderboard
		/// </summary>
		[Space(20)]
		public PlayFab.Leaderboard.Entity.Settings Leaderboard = new PlayFab.Leaderboard.Entity.Settings();
	}
}
