using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace BeltaFen.PlayFab
{
    /// <summary>
    /// Sends scores to the leaderboard statistic. A score submitted before login is kept, and
    /// BackgroundQueue sends the kept scores once logged in.
    /// </summary>
    public static class LeaderboardManager
    {
        private static List<int> Queue = new List<int>();

        public static void SubmitScore(int _score, Action<UpdatePlayerStatisticsResult> _success, Action<PlayFabError> _error)
        {
            if (!PlayFabClientAPI.IsClientLoggedIn())
            {
                Queue.Add(_score);
            }

            // Before login the backend answers this with an error.
            Send(_score, _success, _error);
        }

        public static void BackgroundQueue()
        {
            int[] scores = Queue.ToArray();
            Queue.Clear();

            for (int i = 0; i < scores.Length; i++)
            {
                int score = scores[i];
                Send(score, result => { }, error => Queue.Add(score));
            }
        }

        private static void Send(int _score, Action<UpdatePlayerStatisticsResult> _success, Action<PlayFabError> _error)
        {
            var settings = AuthManager.Instance.Settings.Leaderboard;

            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest() {
                Statistics = new List<StatisticUpdate>() {
                    new StatisticUpdate() { StatisticName = settings.StatisticName, Value = _score }
                }
            }, _success, _error);
        }
    }
}
