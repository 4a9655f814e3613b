/*
 * Runs one level: Awake loads saved data and finds shared child objects, OnEnable pauses time, and
 * Update counts a start delay on unscaled time before StartGame resumes it. After that, the
 * TurnBased engine takes over each frame and physics step. AddCatapult and AddS400 place a unit
 * after a one-second tween and then end the turn. OnGameOver pauses time again, mutes effects,
 * slows the music to a stop and shows the win or loss dialog. The static Instance and objects are
 * read by the other game classes, so Awake must run first.
 */
using System;
using DigitalRuby.Tween;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BeltaFen.App.Game
{
    public class GameCircle : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the constructor, so MexicanController.Awake can already read the level
        /// settings through it.
        /// </summary>
        public static GameCircle Instance = null;

        [Header("Level Settings")]
        public Level LevelSettings;

        [Header("Game Information")]
        public GameInformationStruct Information = new GameInformationStruct();

        [Header("Game Settings")]
        public GameSettingsStruct Settings;

        #region DataSave

        [HideInInspector]
        public DataSaveStruct PlayerData;

        #endregion

        #region Some Objects

        public static GameObject CatapultPosition;
        public static GameObject S400Position;
        public static GameObject S400;
        public static GameObject WCPoint;

        public static Animator WCAnimator;

        #endregion Some Objects

        /// <summary>
        /// Seconds left before StartGame; -100 marks that StartGame has already run.
        /// </summary>
        private float StartDelayCounter;

        public AudioSource Music;

        public bool ShowTutorialFlag;

        public bool GameIsReady;

        public bool Tutorial;

        //----------------- Logic -----------------
        public TurnBased TurnBasedEngine = new TurnBased();

        private GameCircle()
        {
            Instance = this;
        }

        private void Awake()
        {
            TweenFactory.Clear();
            GameIsReady = false;

            DataSlot.Load();
            PlayerData = DataSlot.Current();

            TurnBasedEngine = new TurnBased();
            TurnBasedEngine.Awake(this);

            StartDelayCounter = Settings.Start_Delay;

            Music = gameObject.GetComponent<AudioSource>();

            // Find returns null for a missing child and .gameObject then throws, so these names
            // must match the scene hierarchy.
            CatapultPosition = gameObject.transform.Find("Catapult Position").gameObject;
            S400Position = gameObject.transform.Find("S400 Position").gameObject;
            S400 = gameObject.transform.Find("S400 Position").Find("S400").gameObject;
            WCPoint = gameObject.transform.Find("Tramp's WC").Find("Donald Point").gameObject;

            WCAnimator = gameObject.transform.Find("Tramp's WC").GetComponent<Animator>();
        }

        private void OnEnable()
        {
            // Undoes MuteSound from game over; on the first enable Start runs next and replaces
            // this 0 dB with the saved volume.
            Settings.UnmuteSound();

            // The timeScale 0 that follows freezes scaled time and physics until StartGame sets it
            // to 1.
            StartDelayCounter = Settings.Start_Delay;
            //-- Pause Game
            Time.timeScale = 0;
        }

        private void Start()
        {
            // The mixer works in decibels: 20*log10(v) turns a 0..1 slider into dB, e.g. 0.5 gives
            // about -6. A stored volume of 0 gives negative infinity.
            Settings.AudioMixer.SetFloat("Sound", Mathf.Log10(DataSlot.Current().SoundVol) * 20);
            Settings.AudioMixer.SetFloat("UI", Mathf.Log10(DataSlot.Current().SoundVol) * 20);
            Settings.AudioMixer.SetFloat("Music", Mathf.Log10(DataSlot.Current().MusicVol) * 20);

            // In tutorial mode Update returns early, so this countdown never calls StartGame and
            // play must be started elsewhere.
            if (Tutorial)
            {
                ShowTutorialFlag = true;
            }
            else
            {
                ShowTutorialFlag = false;
                BeltaFen.GUI.Game.Instance.Intro.active = true;
            }

            StartDelayCounter = Settings.Start_Delay;

            TurnBasedEngine.Start();
        }

        /// <summary>
        /// Sets timeScale back to 1 to start play; until it runs (or Resume or the tutorial sets
        /// it), scaled Time.deltaTime stays 0.
        /// </summary>
        public void StartGame()
        {
            GameIsReady = true;
            Time.timeScale = 1;
            TurnBasedEngine.TurnBegin();
        }

        private void Update()
        {
            if (Tutorial)
            {
                return;
            }

            // Unscaled time is used because timeScale is 0 here; each frame counts at most 0.2 s,
            // so a one-second stall shortens a 3 s delay by only 0.2 s.
            if (StartDelayCounter > 0)
            {
                StartDelayCounter -= Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.2f);
            }
            else if (StartDelayCounter <= 0 && StartDelayCounter > -100)
            {
                // -100 falls outside both branches, so StartGame runs once; a Start_Delay of 0
                // starts play on the first Update.
                StartDelayCounter = -100;
                StartGame();
            }

            Information.Update();
            TurnBasedEngine.Update();
        }

        private void FixedUpdate()
        {
            TurnBasedEngine.FixedUpdate();
        }

        public void OnGameOver(string win_team)
        {
            //-- Pause Game
            Time.timeScale = 0;
            Settings.MuteSound();
            // Pitch falls from 1 to 0 over 0.9 s, so the music winds down instead of cutting off.
            TweenFactory.Tween("Music pitch", 1f, 0f, 0.9f, TweenScaleFunctions.UnscaleTime, t =>
            {
                this.Music.pitch = t.CurrentValue;
            }, null);

            // MexicanController passes "Human" or "CPU"; any string other than "Human" shows the
            // game-over dialog.
            if (win_team == "Human")
            {
                ShowWinDialog();
            }
            else
            {
                ShowGameOver();
            }
        }

        private void ShowWinDialog()
        {
            BeltaFen.GUI.Game.Instance.WinDialog.Show();
        }

        private void ShowGameOver()
        {
            BeltaFen.GUI.Game.Instance.GameOverDialog.active = true;
        }

        public void AddCatapult()
        {
            // The completion callback acquires the pooled catapult, parents it, frees the camera
            // and ends the turn, so the turn ends only after the one-second tween finishes.
            Camera2D.Follow(CatapultPosition);

            TweenFactory.Tween("Catapult", 0f, 1f, 1f, TweenScaleFunctions.Linear, null, t =>
            {
                var catapult = ObjectPoolManager.Instance.Acquire("Catapult", CatapultPosition.transform.position, Quaternion.identity);
                catapult.transform.parent = CatapultPosition.transform;

                Camera2D.Unfollow(CatapultPosition);

                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            });
        }

        public void AddS400()
        {
            Camera2D.Follow(S400Position);

            TweenFactory.Tween("S400", 0f, 1f, 1f, TweenScaleFunctions.Linear, null, t =>
            {
                S400.active = true;

                Camera2D.Unfollow(S400Position);

                GameCircle.Instance.TurnBasedEngine.TurnEnd();
            });
        }

        private void OnDrawGizmosSelected()
        {
            // DrawCube takes a center, so each rect's x and y are drawn as its center; red is the
            // level area, green the players area.
            Gizmos.color = new Color(1, 0, 0, 0.2f);
            Gizmos.DrawCube(new Vector3(LevelSettings.LevelArea.x, LevelSettings.LevelArea.y, 0), new Vector3(LevelSettings.LevelArea.width, LevelSettings.LevelArea.height, 0));

            Gizmos.color = new Color(0, 1, 0, 0.2f);
            Gizmos.DrawCube(new Vector3(LevelSettings.PlayersArea.x, LevelSettings.PlayersArea.y, 0), new Vector3(LevelSettings.PlayersArea.width, LevelSettings.PlayersArea.height, 0));
        }
    }

    /// <summary>
    /// A class, so GameCircle shares one instance; GameTime sums scaled frame time and stands still
    /// while timeScale is 0.
    /// </summary>
    public class GameInformationStruct
    {
        public float GameTime;

        public GameInformationStruct()
        {
        }

        public void Update()
        {
            GameTime += Time.deltaTime;
        }
    }

    [Serializable]
    public class GameSettingsStruct
    {
        public bool Ping_Pong = true;
        public float Start_Delay = 3.0f;
        public float Delay_Between_Turns = 1;
        public float Pause_Between_Turns = 1.0f;

        public bool DebugMode;
        public bool Team_1_Play_First;

        public AudioMixer AudioMixer;

        public GameSettingsStruct()
        {
        }

        /// <summary>
        /// These read and write the exposed mixer parameters in decibels, not as 0..1 slider
        /// values.
        /// </summary>
        public float MasterVolume
        {
            get
            {
                var value = 0f;
                AudioMixer.GetFloat("Master", out value);
                return value;
            }
            set { AudioMixer.SetFloat("Master", value); }
        }

        public float MusicVolume
        {
            get
            {
                var value = 0f;
                AudioMixer.GetFloat("Music", out value);
                return value;
            }
            set { AudioMixer.SetFloat("Music", value); }
        }

        public float SoundVolume
        {
            get
            {
                var value = 0f;
                AudioMixer.GetFloat("Sound", out value);
                return value;
            }
            set { AudioMixer.SetFloat("Sound", value); }
        }

        /// <summary>
        /// -80 dB is the mixer's floor, effectively silence; UnmuteSound restores 0 dB rather than
        /// the saved SoundVol that Start applied.
        /// </summary>
        public void MuteSound()
        {
            AudioMixer.SetFloat("Sound", -80f);
        }

        public void UnmuteSound()
        {
            AudioMixer.SetFloat("Sound", 0);
        }

        public void MuteMusic()
        {
            AudioMixer.SetFloat("Music", -80f);
        }

        /// <summary>
        /// Uses GameCircle.Instance.Music, which Awake fills.
        /// </summary>
        public void PauseMusic()
        {
            GameCircle.Instance.Music.Pause();
        }

        public void PlayMusic()
        {
            GameCircle.Instance.Music.Play();
        }
    }
}
