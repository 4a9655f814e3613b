/*
 * Runs the level-won screen as a chain of unscaled tweens: after a delay it counts up the saved
 * mexicans, then the extra bonus, then the used green cards, then the total score, each step
 * starting the next from its completion callback with a counting sound. At the end it may award a
 * green card, saves progress to the current data slot and submits the slot's score to the
 * leaderboard. The Next button stays disabled until that submission answers or throws. Start must
 * run with the dialog object before Show.
 */
using DigitalRuby.Tween;
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.PlayFab;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BeltaFen.GUI
{
    public class WinDialog
    {
        public GameObject WinGameObject;
        private TMPro.TextMeshProUGUI ExtraBonus;
        private TMPro.TextMeshProUGUI ExtraBonusTotal;
        private TMPro.TextMeshProUGUI GreenCard;
        private TMPro.TextMeshProUGUI TotalScore;
        private TMPro.TextMeshProUGUI TotalSaved;
        private GameObject EarnGreenCardObject;
        private AudioSource Counting;
        private Button NextButton;
        /// <summary>
        /// Points for each mexican who crossed beyond the level's required count.
        /// </summary>
        private int ExtraBonusPerMexican = 300;
        /// <summary>
        /// Score, UsedCard and EarnCard are filled by the count steps and read by FinishAndSave, so
        /// saving must come after them.
        /// </summary>
        private int Score;
        private int UsedCard;
        private int EarnCard;

        public void Start(GameObject _obj)
        {
            WinGameObject = _obj;
            // The counting sound sits beside the dialog under the same parent.
            Counting = WinGameObject.transform.parent.Find("Counting").GetComponent<AudioSource>();
            TotalSaved = WinGameObject.transform.Find("Saved").Find("Total Saved").GetComponent<TMPro.TextMeshProUGUI>();
            ExtraBonus = WinGameObject.transform.Find("Extra Bonus").Find("Score").Find("ExtraBonusTxt").GetComponent<TMPro.TextMeshProUGUI>();
            ExtraBonusTotal = WinGameObject.transform.Find("Extra Bonus").Find("Score").Find("ExtraBonusTotalTxt").GetComponent<TMPro.TextMeshProUGUI>();
            GreenCard = WinGameObject.transform.Find("Used Greencard").Find("GreencardNo").GetComponent<TMPro.TextMeshProUGUI>();
            TotalScore = WinGameObject.transform.Find("Total Score").Find("Score").GetComponent<TMPro.TextMeshProUGUI>();
            EarnGreenCardObject = WinGameObject.transform.Find("EarnGreenCard").gameObject;
            NextButton = WinGameObject.transform.Find("Button").GetComponent<Button>();

            // On the last level there is no next scene, so the button reads "Exit".
            if (LevelDB.GetNextLevelByIndex(GameCircle.Instance.LevelSettings.ID) == null)
            {
                WinGameObject.transform.Find("Button").Find("Text").GetComponent<Text>().text = "Exit";
            }

            // The lookup is done again on click: the last level goes back to the main menu, any
            // other opens the map dialog.
            WinGameObject.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => {

                var next_level = LevelDB.GetNextLevelByIndex(GameCircle.Instance.LevelSettings.ID);

                if(next_level == null)
                {
                    next_level = "Main Menu";
                    Game.Instance.LoadScene(next_level);
                }
                else
                {
                    Game.Instance.MapDialog.active = true;
                }
            });

            // Enabled again only once the leaderboard submission in CountTotalScore returns or
            // throws.
            NextButton.interactable = false;
        }

        public void Show()
        {
            WinGameObject.transform.parent.gameObject.active = true;

            // Crossed minus required, clamped at 0; e.g. 8 crossed with 5 required gives 3, shown
            // as "3x300".
            var mexican_extra = MexicanController.Instance.TotalMexicansPassBorder - GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder;
            if (mexican_extra < 0)
            {
                mexican_extra = 0;
            }

            ExtraBonus.text = mexican_extra.ToString() + "x" + ExtraBonusPerMexican.ToString();

            // Only the completion of this 1 s unscaled tween is used, so the counting starts after
            // a pause even while the time scale is 0.
            TweenFactory.Tween(
                "Delay", 0f, 
                MexicanController.Instance.TotalMexicansPassBorder, 
                1f, TweenScaleFunctions.UnscaleTime, 
                null, 
                (t) => CountSavedMexican()
            );
        }

        private void CountSavedMexican()
        {
            if (MexicanController.Instance.TotalMexicansPassBorder > 0)
            {
                Counting.Play();
            }

            // Ceil rounds up, so the label always ends on the final whole number.
            TweenFactory.Tween(
                "CountSavedMexican", 
                0f, 
                MexicanController.Instance.TotalMexicansPassBorder, 
                0.5f, 
                TweenScaleFunctions.UnscaleTime, 
                (t) => TotalSaved.text = Mathf.Ceil(t.CurrentValue).ToString(), 
                (t) => {

                    Counting.Stop();
                    CountExtraBonus();

                }
            );
        }

        private void CountExtraBonus()
        {
            var mexican_extra = MexicanController.Instance.TotalMexicansPassBorder - GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder;
            if (mexican_extra < 0)
            {
                mexican_extra = 0;
            }

            var bonus = mexican_extra * ExtraBonusPerMexican;

            if (bonus > 0)
            {
                Counting.Play();
            }

            TweenFactory.Tween(
                "CountExtraBonus", 
                0f, 
                bonus, 
                1f, 
                TweenScaleFunctions.UnscaleTime, 
                (t) => ExtraBonusTotal.text = Mathf.Ceil(t.CurrentValue).ToString(), 
                (t) => {

                    Counting.Stop();
                    CountGreenCard();

                }
            );
        }

        private void CountGreenCard()
        {
            // The shortfall below the required count, clamped at 0; e.g. 3 crossed with 5 required
            // uses 2 cards.
            var used_cards = GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder - MexicanController.Instance.TotalMexicansPassBorder;
            if(used_cards < 0)
            {
                used_cards = 0;
            }

            UsedCard = used_cards;

            if (UsedCard > 0)
            {
                Counting.Play();
            }

            TweenFactory.Tween(
                "CountGreenCard",
                0f,
                used_cards,
                0.5f,
                TweenScaleFunctions.UnscaleTime,
                (t) => {

                    // Final values are written on each update instead of counting; in the example
                    // above, the total saved becomes 3 + 2 = 5.
                    GreenCard.text = used_cards.ToString();

                    TotalSaved.text = Mathf.Ceil(MexicanController.Instance.TotalMexicansPassBorder + used_cards).ToString();

                },
                (t) => {

                    Counting.Stop();
                    CountTotalScore();
                }
            );


        }

        private void CountTotalScore()
        {
            // Level score plus the same clamped bonus; e.g. 1200 points with 3 extra mexicans
            // gives 1200 + 900 = 2100.
            var total_score = Game.Instance.LevelScore;

            var mexican_extra = MexicanController.Instance.TotalMexicansPassBorder - GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder;
            if (mexican_extra < 0)
            {
                mexican_extra = 0;
            }
            var bonus = mexican_extra * ExtraBonusPerMexican;

            if (bonus < 0)
            {
                bonus = 0;
            }

            total_score += bonus;

            Score = total_score;

            if (total_score > 0)
            {
                Counting.Play();
            }

            TweenFactory.Tween(
                "CountTotalBonus", 
                0f,
                total_score, 
                1f,
                TweenScaleFunctions.UnscaleTime,
                (t) => TotalScore.text = Mathf.Ceil(t.CurrentValue).ToString(),
                (t) => {

                    Counting.Stop();
                    EarnGreenCard();
                    // EarnGreenCard runs first so EarnCard is set when progress is saved.
                    FinishAndSave();

                    try
                    {
                        // Submits the slot's accumulated score after saving; either callback, or
                        // an exception thrown right away, enables Next.
                        LeaderboardManager.SubmitScore(
                            DataSlot.Current().Score,
                            result => {

                                Debug.Log("Submitovao sam score");
                                NextButton.interactable = true;

                            },
                            error => {

                                Debug.Log("Greska kod submitovanja: " + error.ErrorMessage);
                                NextButton.interactable = true;

                            }
                        );
                    }
                    catch (Exception e)
                    {
                        NextButton.interactable = true;
                    }

                }
            );
        }

        private void EarnGreenCard()
        {
            // Only when the level is not yet unlocked. Percent = 100 / NumberOfMexican × crossed;
            // e.g. 17 of 20 is 85, which earns one card, while 16 of 20 is exactly 80, which does
            // not.
            if (GameCircle.Instance.PlayerData.UnlockLevel < GameCircle.Instance.LevelSettings.ID)
            {
                var safeMexicanPercent = 100f / GameCircle.Instance.LevelSettings.NumberOfMexican * MexicanController.Instance.TotalMexicansPassBorder;
                if (safeMexicanPercent > 80f)
                {
                    EarnGreenCardObject.active = true;
                    EarnCard = 1;
                }
            }
        }

        private void FinishAndSave()
        {
            // Replaying a level below the unlock level saves nothing; an equal ID still saves and
            // adds the score again.
            if (DataSlot.Current().UnlockLevel > GameCircle.Instance.LevelSettings.ID) {
                return;
            }

            // Adds the score, subtracts used cards, adds the earned card, and sets the unlock
            // level to this level before writing the slot.
            DataSlot.Current().Score += Score;
            DataSlot.Current().GreenCard -= UsedCard;
            DataSlot.Current().GreenCard += EarnCard;
            DataSlot.Current().UnlockLevel = GameCircle.Instance.LevelSettings.ID;

            DataSlot.Save();
        }
    }
}
