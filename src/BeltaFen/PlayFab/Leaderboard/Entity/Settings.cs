using System;

namespace BeltaFen.PlayFab.Leaderboard.Entity
{
    /// <summary>
    /// Leaderboard settings (AuthManager.Settings.Leaderboard).
    /// </summary>
    [Serializable]
    public class Settings
    {
        /// <summary>
        /// Name of the player statistic that holds the score.
        /// </summary>
        public string StatisticName = "Score";
    }
}
