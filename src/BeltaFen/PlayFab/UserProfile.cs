using System;
using PlayFab;
using PlayFab.ClientModels;

namespace BeltaFen.PlayFab
{
    /// <summary>
    /// The logged player's profile as last read from the backend.
    /// </summary>
    public static class UserProfile
    {
        public static string DisplayName;

        public static void Update(PlayerProfileModel _profile)
        {
            DisplayName = _profile.DisplayName;
        }

        public static void SetDisplayName(string _name, Action _success, Action<PlayFabError> _error)
        {
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest() {
                DisplayName = _name
            }, result => _success(), _error);
        }

        /// <summary>
        /// Reads the profile again until it shows a display name, at most _tries times; the
        /// completion runs either way.
        /// </summary>
        public static void UpdateUntilIsCompleted(int _tries, Action _completed)
        {
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest(), result =>
            {
                Update(result.PlayerProfile);
                Next(_tries, _completed);
            }, error => Next(_tries, _completed));
        }

        private static void Next(int _tries, Action _completed)
        {
            if (!string.IsNullOrEmpty(DisplayName) || _tries <= 1)
            {
                _completed();
                return;
            }

            UpdateUntilIsCompleted(_tries - 1, _completed);
        }
    }
}
