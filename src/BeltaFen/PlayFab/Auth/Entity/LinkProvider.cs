/*
 * Tracks which external accounts are linked: a provider counts as linked only when its bool flag
 * is set and PlayerPrefs holds a token under its key.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using BeltaFen.PlayFab.Leaderboard.Entity;

namespace BeltaFen.PlayFab.Auth.Entity {
	/// <summary>
	/// Link provider
	/// </summary>
	[Serializable]
	public struct LinkProvider
	{
		public bool Facebook;
		public bool Kongregate;

		
		/// <summary>
		/// Retrieve provider's name
		/// </summary>
		public string GetName(){
			// Facebook is checked first, so if both are linked only "Facebook" is returned; null
			// means neither qualifies.
			if (PlayerPrefs.HasKey("link_provider_facebook") && this.Facebook.Equals (true)) {
				return "Facebook";
			}

			if (PlayerPrefs.HasKey("link_provider_kongregate") && this.Kongregate.Equals (true)) {
				return "Kongregate";
			}


			return null;
		}

		/// <summary>
		/// Save User Token
		/// </summary>
		public void Set(string _name, string _token)
		{
			// Any name other than "Facebook" or "Kongregate" is ignored, and the bool flags are
			// left unchanged.
			switch (_name) {
				case "Facebook": 
					PlayerPrefs.SetString("link_provider_facebook", _token);
				break;

				case "Kongregate": 
					PlayerPrefs.SetString("link_provider_kongregate", _token);
				break;
			}
		}

		/// <summary>
		/// Unlink token
		/// </summary>
		public void Unlink(string _name)
		{
			switch (_name) {
				case "Facebook": 
					PlayerPrefs.DeleteKey("link_provider_facebook");
				break;

				case "Kongregate": 
					PlayerPrefs.DeleteKey("link_provider_kongregate");
				break;
			}
		}
	}
}
