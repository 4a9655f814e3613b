/*
 * Runs the in-level HUD. Awake finds every panel, counter and button under this object by fixed
 * child paths, registers the weapon and Move buttons in the shared MainMenu, and subscribes to
 * selection and MexicanController events. Start subscribes to turn-begin and equipment-change
 * events, so the wind needle, the icon row and the button counts refresh each turn, and Update
 * recomputes the remaining-spawn count every frame. Button handlers pass the player's choice to
 * the current player's Human component or to the static movement overrides. Coin, green card and
 * score methods change DataSlot or LevelScore and then rewrite their labels, and every scene
 * change goes through one loader coroutine.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using DigitalRuby.Tween;

using BeltaFen.App;
using BeltaFen.App.Game;
using static BeltaFen.App.Human;
using Players = BeltaFen.App.Game.Players;

namespace BeltaFen.GUI
{
    /// <summary>
    /// Every lookup in Awake is relative to this object's transform, so the component must sit on
    /// the HUD root that holds the named children.
    /// </summary>
    public class Game : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Set both in the constructor and in Awake; other code reaches the HUD through this
        /// static.
        /// </summary>
        public static Game Instance;
        public Animator  Animator;
        /// <summary>
        /// Static, so it survives scene loads; Awake clears it and finds it again each time a HUD
        /// wakes.
        /// </summary>
        public static Image MovingCounter = null;
        /// <summary>
        /// Static too; Awake replaces it with a new instance so entries registered by an earlier
        /// scene's HUD are dropped before the new buttons are appended.
        /// </summary>
        public static MainMenu MainMenu          = new MainMenu();

        private IconWeapon MoveIcon;
        private List<IconWeapon> WeaponIcons          = new List<IconWeapon>();
        private GameObject WindDirection;
        private TextMeshProUGUI Score;

        TextMeshProUGUI MexicansCrossCounter;
        TextMeshProUGUI MexicansDieCounter;
        TextMeshProUGUI MexicansTotal;
        TextMeshProUGUI GreenCardNo;

        public GameObject GameOverDialog;
        public GameObject PauseDialog;
        public GameObject MapDialog;
        public WinDialog WinDialog = new WinDialog();
        TextMeshProUGUI Coin;
        GameObject CoinEffect;
        GameObject LevelGoal;
        GameObject LevelGoalEffect;

        /// <summary>
        /// Running total that only SetScore changes, and only by adding to it.
        /// </summary>
        public int LevelScore;

        public GameObject Loader;
        public Image LoaderProgress;

        public GameObject Tutorial;
        public GameObject Intro;

        #endregion

        #region Awake, Start, Update
        public Game()
        {
            Game.Instance = this;
        }

        void Awake()
        {
            MainMenu = new MainMenu();
            MovingCounter = null;
            Game.Instance = this;

            Animator = this.gameObject.GetComponent<Animator>();

            Intro = this.gameObject.transform.Find("Intro").gameObject;
            Tutorial = this.gameObject.transform.Find("Tutorial").gameObject;

            Loader = this.gameObject.transform.Find("Loader").gameObject;
            // The fill image that LevelCoroutine drives while a scene loads.
            LoaderProgress = Loader.transform.Find("Loader Holder")
                                             .Find("Progress").GetComponent<Image>();

            // Each path is fixed: if a child is renamed, Transform.Find returns null and the
            // chained call throws.
            MovingCounter = this.gameObject.transform.Find("Moving Counter").Find("Holder").Find("Image").GetComponent<Image>();
            // The needle that SetWindAnimationOnNewTurn rotates each turn.
            WindDirection = this.gameObject.transform.Find("Game Info").Find("Col 3").Find("Skazaljka").gameObject;
            Score = this.gameObject.transform.Find("Game Info").Find("Col 2").Find("Score").GetComponent<TextMeshProUGUI>();

            PauseDialog = this.gameObject.transform.Find("Pause").gameObject;
            GameOverDialog = this.gameObject.transform.Find("GameOverDialog").gameObject;
            MapDialog = this.gameObject.transform.Find("Map GUI").gameObject;

            // Reads the level ID and the border-pass goal from GameCircle's LevelSettings, so
            // GameCircle.Instance must already exist when this Awake runs.
            this.gameObject.transform.Find("Intro").Find("Dialog").Find("Intro").GetComponent<TextMeshProUGUI>().text = "LEVEL " + GameCircle.Instance.LevelSettings.ID;

            this.gameObject.transform.Find("Intro").Find("Dialog").Find("Saved").Find("Total Saved").GetComponent<TextMeshProUGUI>().text = GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder.ToString();

            LevelGoal = this.gameObject.transform.Find("Game Info").Find("Col 2").Find("Back").Find("Level Goal").gameObject;
            LevelGoalEffect = this.gameObject.transform.Find("Game Info").Find("Col 2").Find("Back").Find("ReachGoalEffect").gameObject;
            MexicansCrossCounter = this.gameObject.transform.Find("Game Info").Find("Col 2").Find("Back").Find("Level Goal").GetComponent<TextMeshProUGUI>();
            MexicansDieCounter = this.gameObject.transform.Find("Game Info").Find("Col 2").Find("Back").Find("MexicanDie").GetComponent<TextMeshProUGUI>();
            MexicansTotal = this.gameObject.transform.Find("Game Info").Find("Col 2").Find("Back").Find("Total").GetComponent<TextMeshProUGUI>();

            Coin = this.gameObject.transform.Find("Game Info 3").Find("Coin").GetComponent<TextMeshProUGUI>();
            CoinEffect = this.gameObject.transform.Find("Game Info 3").Find("CoinEffect").gameObject;


            GreenCardNo = this.gameObject.transform.Find("Game Info 2").Find("GreenCardNo").GetComponent<TextMeshProUGUI>();

            // Registration order is the order GetByName, GetActive and the update loops walk.
            // Weapon entries are named with WeaponDefine.ToString, so the same string is what
            // SelectIcon parses back and what Team1Equipment.Get is asked for.
            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.PEACH.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Peach").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Peach").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Peach").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.BAZOOKA.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Bazooka").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Bazooka").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Bazooka").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.BOMB.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Bomb").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Bomb").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Bomb").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.CLUSTERBOMB.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("ClusterBomb").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("ClusterBomb").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("ClusterBomb").GetComponent<Animator>(),
                Active = false
            });

            // Move has no count label, so Text is null; the MainMenu update loops skip Move before
            // they touch Text.
            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = "Move",
                Button = this.gameObject.transform.Find("Icons Holder").Find("Move").GetComponent<Button>(),
                Text = null,
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Move").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.CATAPULT.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Catapult").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Catapult").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Catapult").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.S400.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("S400").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("S400").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("S400").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.HOTPEPPER.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Hotpepper").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Hotpepper").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Hotpepper").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.MADDONKEY.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Maddonkey").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Maddonkey").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Maddonkey").GetComponent<Animator>(),
                Active = false
            });

            MainMenu._MainMenu.Add(new MainMenuStruct()
            {
                Icon = WeaponDefine.TORTILLA.ToString(),
                Button = this.gameObject.transform.Find("Icons Holder").Find("Tortilla").GetComponent<Button>(),
                Text = this.gameObject.transform.Find("Icons Holder").Find("Tortilla").Find("No").Find("Txt").GetComponent<Text>(),
                Animator = this.gameObject.transform.Find("Icons Holder").Find("Tortilla").GetComponent<Animator>(),
                Active = false
            });

            WinDialog.Start(this.gameObject.transform.Find("WinDialog").Find("Win").gameObject);

            // Adding 0 changes nothing and only writes the starting score to the label.
            SetScore(0);
            UpdateMexicanCounter();

            MainMenu.OnDeselected += (name =>
            {
            });
            // Selecting Move shows the moving counter and the movement buttons, then clears every
            // entry, Move included, so no icon stays active, and switches the static movement
            // component on.
            MainMenu.OnSelected += (name =>
            {
                if (name == "Move")
                {
                    ShowHideMovingCounter(true);
                    ShowMovementIcons();

                    MainMenu.DeselectAll();

                    Players.Components.Movement.Active = true;
                }
            });

            // Every MexicanController event rewrites the crossed and died counters.
            MexicanController.Instance.MexicanEvent += (e =>
            {
                UpdateMexicanCounter();
            });
        }

        void Start()
        {
            // Coin and green card labels are filled from the current DataSlot.
            Coin.text = DataSlot.Current().Coins.ToString();
            GreenCardNo.text = DataSlot.Current().GreenCard.ToString();

            this.Animator = gameObject.GetComponent<Animator>();

            // Any add or edit in Team1Equipment reprints the button counts and recomputes which
            // buttons can be pressed.
            PlayersTurnBasedController.Team1Equipment.OnAddOrEdit += (() =>
            {
                MainMenu.UpdateWeaponIconNumbers();
            });

            // At each turn start the wind is drawn again and its needle tweened. A CPU turn clears
            // the selection and hides the icons (Icons 3); any other team gets fresh counts and
            // the main icons (Icons 1).
            GameCircle.Instance.TurnBasedEngine.OnTurnBeginEvent += (() =>
            {
                SetWindAnimationOnNewTurn();

                if (PlayersTurnBasedController.CurrentPlayer.TeamName == "CPU")
                {
                    MainMenu.DeselectAll();

                    if (Animator.GetInteger("Icons") != (int)MainMenu.IconsType.UNSELECT)
                        Animator.SetInteger("Icons", (int)MainMenu.IconsType.UNSELECT);
                }
                else
                {
                    MainMenu.UpdateWeaponIconNumbers();
                    Animator.SetInteger("Icons", 1);
                }
                // Only a Human turn clears the remembered icon, so the previous turn's choice is
                // not carried over.
                if (PlayersTurnBasedController.CurrentPlayer.TeamName == "Human")
                    MainMenu.LastSelectedIcon = null;
            });
            GameCircle.Instance.TurnBasedEngine.OnTurnEndEvent += (() =>
            {
            });

            // First count pass, so the buttons match Team1Equipment before any change event
            // arrives.
            MainMenu.UpdateWeaponIconNumbers();
        }

        void Update()
        {
            // Remaining spawns are the planned count minus those created, shown as 0 when
            // negative: 10 planned and 12 created gives -2, shown as "0".
            if (GameCircle.Instance.LevelSettings.NumberOfMexican - MexicanController.Instance.TotalCreatedMexicans < 0)
                MexicansTotal.text = "0";
            else
                MexicansTotal.text = (GameCircle.Instance.LevelSettings.NumberOfMexican - MexicanController.Instance.TotalCreatedMexicans).ToString();
        }

        /// <summary>
        /// Unity calls this after Awake, where Coin is found, and again each time the object is
        /// enabled, so the label picks up coin changes made while the HUD was off.
        /// </summary>
        void OnEnable()
        {
            Coin.text = DataSlot.Current().Coins.ToString();
        }
        #endregion

        #region SceneManagement

        /// <summary>
        /// Hides the end-of-level dialogs, then loads the main menu scene through the loader.
        /// </summary>
        public void BackToMainMenu()
        {
            GameOverDialog.active = false;
            WinDialog.WinGameObject.active = false;
            StartCoroutine( LevelCoroutine("Main Menu"));
        }

        public void ResetLevel()
        {
            GameOverDialog.active = false;
            WinDialog.WinGameObject.active = false;
            // Reloads the active scene by name, which builds a new HUD whose Awake resets the
            // statics.
            StartCoroutine(LevelCoroutine( SceneManager.GetActiveScene().name ));
        }

        public void LoadScene(string _name)
        {
            GameOverDialog.active = false;
            WinDialog.WinGameObject.active = false;
            MapDialog.active = false;

            StartCoroutine(LevelCoroutine(_name));
        }

        /// <summary>
        /// Clears every running tween first, then shows the loader. Single mode replaces the
        /// current scene, and this coroutine ends with it.
        /// </summary>
        IEnumerator LevelCoroutine(string nomScene)
        {
            TweenFactory.Clear();

            Loader.active = true;

            AsyncOperation async = SceneManager.LoadSceneAsync(nomScene, LoadSceneMode.Single);
            while (!async.isDone)
            {
                // Unity's async load reports at most 0.9 until the scene activates, so dividing by
                // 0.9 maps it to 0..1; progress 0.45 fills the bar halfway.
                LoaderProgress.fillAmount = async.progress / 0.9f;

                yield return null;
            }
        }
        #endregion

        #region Animation & Effects
        /// <summary>
        /// The animator's "Icons" integer picks the row: 1 shows the main icons, 2 the movement
        /// buttons, and 3 (UNSELECT) hides all of them.
        /// </summary>
        public void ShowMainIcons()
        {
            Animator.SetInteger("Icons", 1);
        }

        public void ShowMovementIcons()
        {
            Animator.SetInteger("Icons", 2);
        }

        public void HideAllIcon()
        {
            Animator.SetInteger("Icons", (int)MainMenu.IconsType.UNSELECT);
        }

        #endregion

        #region GUI Buttons
        public void Pause()
        {
            PauseDialog.active = true;
            // Scaled time stops while paused; Resume sets it back to 1.
            Time.timeScale = 0.0f;
        }

        public void Resume()
        {
            PauseDialog.active = false;
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Called by an icon button with its name. If that icon is already active, nothing happens.
        /// Otherwise the icon is marked active without the Selected animation, the camera follows
        /// the current player, and the Human component gets SELECT_WEAPON, or CANCEL_AIM for Move.
        /// </summary>
        public void SelectIcon(string _select_icon)
        {
            if (MainMenu.GetActive() != null && MainMenu.GetActive().Icon == _select_icon)
                return;

            MainMenu.SetActive(_select_icon, false);

            // Runs before the command is sent, so the camera is on the acting player whichever
            // icon was chosen.
            Camera2D.Follow(PlayersTurnBasedController.CurrentPlayer.Player);

            // apply weapon
            if (_select_icon != "Move") 
            {
                WeaponDefine weapon;
                try
                {
                    // Enum.Parse here matches case exactly, so the name must equal a WeaponDefine
                    // member; any other string lands in the catch and selects PEACH.
                    weapon = (WeaponDefine) Enum.Parse(typeof(WeaponDefine), _select_icon);
                }
                catch (Exception) 
                {
                    weapon = WeaponDefine.PEACH;
                }
                PlayersTurnBasedController.CurrentPlayer.Components.Human.SendCMD(HumanCommands.SELECT_WEAPON, weapon);
            }
            else
                PlayersTurnBasedController.CurrentPlayer.Components.Human.SendCMD(HumanCommands.CANCEL_AIM);
        }

        public void ShowHideMovingCounter(bool show)
        {
            Animator.SetBool("MovingCounter", show);

            // Hiding the counter also forgets the last selected icon.
            if(show==false)
                MainMenu.LastSelectedIcon = null;
        }

        /// <summary>
        /// Pointer-down handler: Left and Right set the static horizontal override to -1 or +1,
        /// Jump sets the jump flag, and any other name does nothing. MovementIconUp undoes each
        /// one, so every press needs its release or the override stays set.
        /// </summary>
        public void MovementIconDown(string direction)
        {
            switch (direction) 
            {
                case "Left":
                    Players.Components.Movement.OverrideMove = -1;
                    break;
                case "Right":
                    Players.Components.Movement.OverrideMove = 1;
                    break;
                case "Jump":
                    Players.Components.Movement.OverrideJump = true;
                    break;
            }
        }

        public void MovementIconUp(string direction)
        {
            switch (direction)
            {
                case "Left":
                    // Releasing either direction sets the move to 0, even if the other direction
                    // button is still held.
                    Players.Components.Movement.OverrideMove = 0;
                    break;
                case "Right":
                    Players.Components.Movement.OverrideMove = 0;
                    break;
                case "Jump":
                    Players.Components.Movement.OverrideJump = false;
                    break;
            }
        }


        private void SetWindAnimationOnNewTurn()
        {
            // SetWindDirection returns the new wind value, which is turned into a Z angle of value
            // times -180 degrees: 1 gives -180, 0.5 gives -90 and -1 gives 180.
            float new_wind = GameCircle.Instance.LevelSettings.SetWindDirection();

            // The needle turns from its current rotation to the target in 0.5 seconds with cubic
            // easing. The progress and completion callbacks both write the current value, so the
            // last write is the final value.
            TweenFactory.Tween("WindDirection", WindDirection.transform.rotation, Quaternion.Euler(new Vector3(0, 0, new_wind * -180)), 0.5f, TweenScaleFunctions.CubicEaseInOut,
                (t) =>
                {
                    WindDirection.transform.rotation = t.CurrentValue;
                },
                (t) =>
                {
                    WindDirection.transform.rotation = t.CurrentValue;
                });
        }
        #endregion

        #region Scoring
        /// <summary>
        /// Adds the delta, which may be negative, and rewrites the label: 120 plus 30 shows "SCORE:
        /// 150".
        /// </summary>
        public void SetScore(int increase_score)
        {
            LevelScore += increase_score;
            Score.text = "SCORE: " + LevelScore;
        }

        /// <summary>
        /// Remaining crossings are the goal minus those passed, clamped at 0: goal 5 with 7 passed
        /// gives -2, shown as 0. At zero the goal label is swapped for the reach-goal effect, and
        /// the LevelGoal.active check makes that swap happen once.
        /// </summary>
        public void UpdateMexicanCounter()
        {
            int remaining_to_cross = GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder - MexicanController.Instance.TotalMexicansPassBorder;

            if (remaining_to_cross < 0)
                remaining_to_cross = 0;

            if (remaining_to_cross <= 0 && LevelGoal.active)
            {
                LevelGoal.active = false;
                LevelGoalEffect.active = true;
            }

            MexicansCrossCounter.text = remaining_to_cross.ToString();
            MexicansDieCounter.text = MexicanController.Instance.TotalMexicansDie.ToString();
        }
        #endregion

        #region Coin
        /// <summary>
        /// Each coin method changes DataSlot first and then reads the label back from
        /// DataSlot.Current(), so it shows the stored total. The CoinEffect object is switched on
        /// with every change.
        /// </summary>
        public void CoinIncrease()
        {
            DataSlot.CoinIncrease();
            Coin.text = DataSlot.Current().Coins.ToString();
            CoinEffect.active = true;
        }

        public void CoinIncrease(int amount)
        {
            DataSlot.CoinIncrease(amount);
            Coin.text = DataSlot.Current().Coins.ToString();
            CoinEffect.active = true;
        }

        public void CoinDecrease(int amount)
        {
            DataSlot.CoinDecrease(amount);
            Coin.text = DataSlot.Current().Coins.ToString();
            CoinEffect.active = true;
        }
        #endregion

        #region Green Card
        public void GreenCardIncrease(int amount)
        {
            // Same pattern for green cards: DataSlot is updated first and the label is read back
            // from it.
            DataSlot.GreenCardIncrease(amount);
            GreenCardNo.text = DataSlot.Current().GreenCard.ToString();
        }
        #endregion
    }
}
