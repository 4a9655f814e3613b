/*
 * Checks the menu's online and store behaviour against a file-backed PlayFab server and the
 * codeless IAP listener. This covers account creation and login events, the score button and
 * leaderboard panel, the Facebook link toggle and its stored key, a score won before login, and a
 * coin pack purchase. Each test starts with an empty server file, so the first login creates an
 * account. Restart keeps the same files, so a later login finds that account. The 0.1 s waits let
 * login and link calls finish over a few frames.
 */
using System.Collections.Generic;
using BeltaFen.App;
using BeltaFen.PlayFab;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game.Tests.PlayerRun;

namespace Game.Tests
{
    /// <summary>
    /// Online and store jobs in the main menu: login, score button and leaderboard panel, Facebook
    /// toggle, leaderboard submit and queue, coin packs.
    /// </summary>
    public class OnlineTests
    {
        const string FacebookToggle = "Canvas/Settings Dialog/Facebook";

        /// <summary>
        /// Subscribes after Start, so it records only events fired during later waits. Each entry
        /// captures the display name at the moment the event fires.
        /// </summary>
        static List<string> RecordLoginEvents()
        {
            var events = new List<string>();
            AuthManager.Instance.Events.Add(AuthManagerEventsEnum.NEW_USER_IS_CREATED, () => events.Add("new user"));
            AuthManager.Instance.Events.Add(AuthManagerEventsEnum.USER_IS_LOGGED, () => events.Add("logged as " + UserProfile.DisplayName));
            return events;
        }

        [Fact]
        public void ANewAccountIsNamedNewPlayerBeforeTheLoginCompletes()
        {
            // The static name is cleared first, so "New Player" in the log must come from this
            // login.
            UserProfile.DisplayName = null;
            PlayerRun.Start("Main Menu");   // an empty server: a device it has not seen
            var events = RecordLoginEvents();

            PlayerRun.Do("wait 0.1");

            Assert.Equal(new[] { "new user", "logged as New Player" }, events);
            Assert.True(AuthManager.Instance.IsLogged);
        }

        [Fact]
        public void AnExistingAccountTakesItsNameFromTheLoginProfileAndIsNotCreatedAgain()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.1");
            // The account now exists on the server file. With the name cleared, the restart's
            // login fires no creation event and takes the name from the stored profile.
            UserProfile.DisplayName = null;

            PlayerRun.Restart("Main Menu");
            var events = RecordLoginEvents();
            PlayerRun.Do("wait 0.1");

            Assert.Equal(new[] { "logged as New Player" }, events);
        }

        [Fact]
        public void ScoreButtonIsEnabledOnceLoggedInAndOpensAndClosesTheLeaderboard()
        {
            PlayerRun.Start("Main Menu");
            // Before any wait the login has not finished, so the button starts disabled.
            Assert.Contains("Score Button (disabled)", PlayerRun.Do("tree Canvas/Score Button"));

            Assert.DoesNotContain("(disabled)", PlayerRun.Do("wait 0.1", "tree Canvas/Score Button"));
            Assert.DoesNotContain("(inactive)", PlayerRun.Do("click Canvas/Score Button", "tree Canvas/Leaderboard"));
            Assert.Contains("Leaderboard (inactive)", PlayerRun.Do("click Canvas/Leaderboard/Close", "tree Canvas/Leaderboard"));
        }

        [Fact]
        public void TheScoreButtonIsEnabledInAMenuLoadedAgainAfterLogin()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.1");

            Assert.DoesNotContain("(disabled)", PlayerRun.Do("scene Main Menu", "tree Canvas/Score Button"));
            // Reloading the menu leaves one AuthManager root, and its kept login state enables the
            // button.
            Assert.Single(Engine.Roots, r => r.name == "AuthManager");   // the kept one; the scene's copy is gone
        }

        [Fact]
        public void FacebookToggleLinksAndUnlinksAndIsRememberedAcrossRestarts()
        {
            PlayerRun.Start("Main Menu");
            Assert.Contains("[Toggle on]", PlayerRun.Do("wait 0.1", "click Canvas/Settings", "wait 0.1", "click " + FacebookToggle, "wait 0.1", "tree " + FacebookToggle));
            // Linking stores link_provider_facebook; after the restart the toggle reads on before
            // any wait, taken from that key.
            Assert.True(PlayerPrefs.HasKey("link_provider_facebook"));

            PlayerRun.Restart("Main Menu");
            Assert.Contains("[Toggle on]", PlayerRun.Do("tree " + FacebookToggle));
            PlayerRun.Do("wait 0.1");

            // Turning the toggle off unlinks, and the next restart shows it off.
            Assert.Contains("[Toggle off]", PlayerRun.Do("click Canvas/Settings", "wait 0.1", "click " + FacebookToggle, "wait 0.1", "tree " + FacebookToggle));
            PlayerRun.Restart("Main Menu");
            Assert.Contains("[Toggle off]", PlayerRun.Do("tree " + FacebookToggle));
        }

        [Fact]
        public void AFailedLinkTurnsTheToggleBackOffAndStoresNoLink()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.1", "click Canvas/Settings", "wait 0.1");
            PlayFabClientAPI.ForgetAllCredentials();   // the session is gone: the link call fails

            var after = PlayerRun.Do("click " + FacebookToggle, "wait 0.1", "tree " + FacebookToggle, "tree Canvas/Loader Dialog");

            // The failed link sets the toggle off, hides the loader and stores no key.
            Assert.Contains("[Toggle off]", after);
            Assert.Contains("Loader Dialog (inactive)", after);
            Assert.False(PlayerPrefs.HasKey("link_provider_facebook"));
        }

        // A failed unlink turns the toggle back on without a new link request, so nothing goes on flipping it.
        [Fact]
        public void AFailedUnlinkTurnsTheToggleBackOnAndAsksForNothingMore()
        {
            PlayerRun.Start("Main Menu");
            PlayerRun.Do("wait 0.1", "click Canvas/Settings", "wait 0.1", "click " + FacebookToggle, "wait 0.1");
            PlayFabClientAPI.ForgetAllCredentials();   // the session is gone: the unlink call fails

            PlayerRun.Do("click " + FacebookToggle, "wait 0.1");
            // Twenty frames of about 1/60 s each: the toggle must read on in every one.
            for (int frame = 0; frame < 20; frame++)
                Assert.Contains("[Toggle on]", PlayerRun.Do("wait 0.0167", "tree " + FacebookToggle));
            Assert.True(PlayerPrefs.HasKey("link_provider_facebook"));
        }

        [Fact]
        public void AScoreWonBeforeLoginIsKeptAndSentByTheMenusLogin()
        {
            PlayerRun.Start("Level 6-2");   // not through the menu: no login
            DataSlot.Current().Score = 1400;
            WinByOneCrossing();
            // The saved 1400 plus the win makes 1500, which reaches the server only after the
            // menu's new account logs in.
            PlayerRun.Do("wait 4.3");        // counted, saved, submitted: the server answers with an error

            PlayerRun.Do("click GUI/WinDialog/Win/Button", "wait 0.2");   // "Exit": the menu logs in (a new account in a few frames) and sends the kept score
            Assert.Equal("Main Menu", Engine.ActiveScene);
            Assert.Equal(1500, ServerStatistic(AuthManager.Instance.Settings.Leaderboard.StatisticName));
        }

        [Fact]
        public void ACoinPackAnswersUnpaidAndATestsCompletedPurchaseCreditsCoinsAndConfirms()
        {
            PlayerRun.Start("Main Menu");
            // Clicking the pack leaves the purchase unpaid, so no coins are credited.
            PlayerRun.Do("wait 0.05", "click Canvas/Shop/2000 Coins", "wait 0.05");
            Assert.Equal(0, DataSlot.Current().Coins);

            // Completing the purchase credits 5550 coins and clears its pending state.
            CodelessIAPStoreListener.Instance.CompletePurchase("com.lanvolix.donaldsborder.5550coins");
            PlayerRun.Do("wait 0.05");

            Assert.Equal(5550, DataSlot.Current().Coins);
            Assert.False(CodelessIAPStoreListener.Instance.IsPending("com.lanvolix.donaldsborder.5550coins"));
        }
    }
}
