// The "Main Menu" scene built in code, as the scene file would hold it (the scene files are not among the sources).
using System;
using BeltaFen.PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    /// <summary>
    /// Build makes the whole menu in one call. It wires each button and slider to MainMenu through
    /// the fields it assigns on mm, and at the end hooks the dialog show and hide methods to the
    /// canvas Animator.
    /// </summary>
    public static class MainMenuScene
    {
        // Stands in for the menu Animator's clips: "State" 1/2 slide the settings dialog in/out, 3/4 the map dialog.
        public class DialogClips : MonoBehaviour
        {
            /// <summary>
            /// Build assigns both fields before any Animator event can fire. The four private
            /// methods are reached only by the name strings passed to AddClipEvent at the end of
            /// Build.
            /// </summary>
            public GameObject Settings, Map;
            void SettingsIn() => Settings.SetActive(true);
            void SettingsOut() => Settings.SetActive(false);
            void MapIn() => Map.SetActive(true);
            void MapOut() => Map.SetActive(false);
        }

        /// <summary>
        /// Each entry gives one shop pack its object name, its label and the end of its product id,
        /// so "2000" yields the object "2000 Coins", the label "2000 coins" and an id ending in
        /// "2000coins".
        /// </summary>
        public static readonly string[] CoinPacks = { "2000", "5550", "10000", "120000" };

        public static void Build()
        {
            var cam = Obj("Main Camera", tag: "MainCamera");
            cam.transform.position = new Vector3(0, 0, -10);
            var camera = cam.Add<Camera>();
            camera.orthographic = true;
            // The orthographic size is half the view height in world units, so the camera shows
            // 10.8 units vertically.
            camera.orthographicSize = 5.4f;
            Obj("EventSystem").Add<EventSystem>();

            var auth = Obj("AuthManager").Add<AuthManager>();
            auth.Settings.AutoLogin = true;
            auth.Settings.LoginProvider.Anonymous = true;
            auth.Settings.LinkAccont.Facebook = true;   // the Facebook link is on: the silent link update runs at login
            Obj("Purchaser").Add<CompleteProject.Purchaser>();
            var debug = Obj("Debug");
            debug.Add<DebugMode>();
            debug.Add<DebugModeShop>();

            var canvas = UI("Canvas", null);
            canvas.Add<Canvas>();
            var animator = canvas.Add<Animator>();
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;   // the menu runs after a lost round left timeScale at 0
            var mm = canvas.Add<MainMenu>();
            var clips = canvas.Add<DialogClips>();
            mm.AudioMixer = new AudioMixer();

            UI("Click Sound", canvas).Add<AudioSource>();
            UI("Background", canvas).Add<Image>();
            mm.GlobalScore = Tmp(UI("Score", canvas, 0, 480), "Score: 0");
            Btn(canvas, "Play", 0, 100, () => mm.ActiveMapDialog(true));
            Btn(canvas, "Tutorial", 0, -50, mm.LoadTutorial);
            Btn(canvas, "Settings", -800, 450, () => mm.ActiveSettingDialog(true));
            mm.ScoreBtn = Btn(canvas, "Score Button", 800, 450, () => mm.OpenLeaderboard(true));
            // The score button is kept on MainMenu but starts non-interactable, so the leaderboard
            // cannot open from it until something sets interactable back to true.
            mm.ScoreBtn.interactable = false;
            Btn(canvas, "Exit", 0, -200, mm.ExitFromGame);

            var shop = UI("Shop", canvas, 0, -400);
            // A single CrashPurchase on the shop receives the completion and the failure of all
            // four IAPButtons.
            var crash = shop.Add<CrashPurchase>();
            for (int i = 0; i < CoinPacks.Length; i++)
            {
                // The x position -600 + i·400 places the packs at -600, -200, 200 and 600. A fifth
                // entry would land at 1000.
                var pack = UI(CoinPacks[i] + " Coins", shop, -600 + i * 400, 0);
                pack.Add<Image>();
                pack.Add<Button>();
                Tmp(UI("Text", pack), CoinPacks[i] + " coins");
                var iap = pack.Add<IAPButton>();
                iap.productId = "com.lanvolix.donaldsborder." + CoinPacks[i] + "coins";
                iap.onPurchaseComplete.AddListener(crash.OnPurchaseComplate);
                iap.onPurchaseFailed.AddListener(crash.OnPurchaseFailed);
            }

            // Settings dialog: sliders run 0.0001..1 (the mixer takes 20·ln(value) dB).
            var settings = clips.Settings = UI("Settings Dialog", canvas, active: false);
            settings.Add<Image>();
            Tmp(UI("Title", settings, 0, 300), "Settings");
            // Slide drops the slider's new value, so OnSoundChange and OnMusicChange are called
            // with no argument.
            mm.SoundSlider = Slide(settings, "Sound", 150, () => mm.OnSoundChange());
            mm.MusicSlider = Slide(settings, "Music", 0, () => mm.OnMusicChange());
            mm.Vibration = Tick(settings, "Vibration", -150);
            mm.Vibration.onValueChanged.AddListener(mm.EnableVibration);
            // Unlike Vibration, the Facebook toggle gets no listener here. MainMenu only receives
            // the Toggle itself.
            mm.FBLInk = Tick(settings, "Facebook", -300);
            Btn(settings, "Close", 400, 300, () => mm.ActiveSettingDialog(false));

            // Map dialog: Scroll View/Viewport/Content holds "Map 1".."Map 6", each with its "Current Level" marker.
            var map = clips.Map = UI("Map Dialog", canvas, active: false);
            var scroll = mm.ScrollRect = ScrollView(map);
            var content = scroll.content.gameObject;
            mm.MapElements = content;
            for (int n = 1; n <= 6; n++)
            {
                // The copy m gives each lambda its own value. If the lambdas captured n, every map
                // button would call LoadMap(7), the value n has once the loop ends.
                int m = n;
                // Maps stack downward 600 apart, so Map 1 sits at y 0 and Map 6 at y -3000.
                var el = UI("Map " + n, content, 0, -(n - 1) * 600);
                el.Add<Image>();
                el.Add<Button>().onClick.AddListener(() => mm.LoadMap(m));
                UI("Frame", el).Add<Image>();   // MainMenu tints every child of a completed map
                // The marker starts hidden with empty text.
                var marker = UI("Current Level", el, 200, 150, active: false);
                marker.Add<Image>();
                Tmp(UI("Text", marker), "");
            }
            Btn(map, "Close", 800, 450, () => mm.ActiveMapDialog(false));

            mm.LoaderDialog = UI("Loader Dialog", canvas, active: false);
            mm.Loader = UI("Loader", mm.LoaderDialog).Add<Image>();
            // With a Filled image and fillAmount 0, the loader draws nothing until its fill is
            // raised.
            mm.Loader.type = Image.Type.Filled;
            mm.Loader.fillAmount = 0;
            Tmp(UI("Text", mm.LoaderDialog, 0, -100), "Loading...");

            mm.Leaderboard = UI("Leaderboard", canvas, active: false);
            mm.Leaderboard.Add<Image>();
            Tmp(UI("Title", mm.Leaderboard, 0, 400), "Leaderboard");
            Btn(mm.Leaderboard, "Close", 800, 450, () => mm.OpenLeaderboard(false));

            // The in-events fire at the start of their clips, so each dialog is active while it
            // slides in. The out-events fire at 0.25 s, so it stays visible for that long.
            animator.AddClipEvent("State=1", 0f, "SettingsIn");
            animator.AddClipEvent("State=2", 0.25f, "SettingsOut");
            animator.AddClipEvent("State=3", 0f, "MapIn");
            animator.AddClipEvent("State=4", 0.25f, "MapOut");
        }

        /// <summary>
        /// A value of 1 maps to 0 dB. The minimum of 0.0001 gives about 20·ln(0.0001) ≈ -184 dB,
        /// which avoids ln(0).
        /// </summary>
        static Slider Slide(GameObject parent, string name, float y, Action changed)
        {
            var go = UI(name, parent, 0, y);
            var s = go.Add<Slider>();
            s.minValue = 0.0001f;
            s.maxValue = 1;
            s.value = 1;
            // The float value is discarded before changed runs.
            s.onValueChanged.AddListener(_ => changed());
            Tmp(UI("Label", go, -300, 0), name);
            return s;
        }

        /// <summary>
        /// Tick starts off and adds no listener, so the caller wires any reaction.
        /// </summary>
        static Toggle Tick(GameObject parent, string name, float y)
        {
            var go = UI(name, parent, 0, y);
            var t = go.Add<Toggle>();
            t.isOn = false;
            Tmp(UI("Label", go, -300, 0), name);
            return t;
        }
    }
}
