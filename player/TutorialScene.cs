// The "Tutorial" scene built in code, as the scene file would hold it (the scene files are not among the sources):
// level 1's field with the tutorial round (GameCircle.Tutorial on, one human and the CPU), a runner "Mexican" and
// a crate for Vlad to point at, and the tutorial canvas: the panel (Button, Image, SoftMaskScript, Tutorial) with
// its hole, the gestures hand and Vlad with four talk balloons. The Flow's task names are the ones Tutorial reacts to.
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.GUI.TutorialSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Player.LevelScene;
using static Player.SceneKit;

namespace Player
{
    public static class TutorialScene
    {
        public static void Build()
        {
            BuildLevel(LevelDB.GetLevel(1), true);

            // The tutorial sends no waves (its runner stands in the scene), so the round never ends under it.
            var settings = GameCircle.Instance.LevelSettings;
            settings.NumberOfMexican = 1;
            settings.StartDelay = 10000;

            // A runner and an air-support crate on show for the AIR SUPPORT task, behind the human.
            Runner(null, -29, 0.1f, walks: false);
            var crate = Obj("Air Support Crate", null, -27, 0.5f);
            crate.Add<SpriteRenderer>().size = new Vector2(1, 1);

            var canvas = UI("Tutorial", null, 960, 540);
            var tutorialCanvas = canvas.Add<Canvas>();
            var animator = canvas.Add<Animator>();

            var panel = UI("Panel", canvas);
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            panel.Add<Image>();
            panel.Add<Button>();
            panel.Add<SoftMaskScript>();
            var hole = UI("Hole", panel);
            hole.Add<Image>();

            var hand = UI("Hand", UI("Gestures", canvas));
            hand.Add<Image>();
            var gestures = hand.Add<Animator>();

            var vlad = UI("Vlad", canvas, -940, -540);
            vlad.Add<Image>();
            vlad.Add<Vlad>();
            var balloons = UI("Talk Balloon", vlad);
            foreach (var (name, x, y) in new[] { ("Up Left", -400f, 500f), ("Up Right", 400f, 500f), ("Bottom Right", 400f, 250f), ("Bottom Left", -400f, 250f) })
            {
                var balloon = UI(name, balloons, x, y, active: false);
                balloon.Add<Image>();
                Tmp(UI("Text", balloon), "");
            }

            // Before Awake: the panel's Tutorial reads these in its Awake.
            var tutorial = panel.Add<Tutorial>();
            tutorial.TutorialAnimator = animator;
            tutorial.GesturesAnimator = gestures;
            tutorial.Canvas = tutorialCanvas;
            tutorial.Hole = hole;
            tutorial.VladGO = vlad;

            var pedro = GameObject.Find("Player 1");
            var onPedro = new Vector3(0, 0.8f, 0);
            tutorial.Flow = new[]
            {
                Task("ARROW", "Mexicans run right, to the border. Get them over the wall!", GameObject.Find("Wall"), new Vector3(0, 2.5f, 0), Gestures.CLICK, false, VladBalloon.TOP),
                Task("PEDRO", "This is Pedro. He fights on your side.", pedro, onPedro, Gestures.CLICK, true, VladBalloon.BOTTOM),
                Task("SELECT BAZOOKA", "Tap the bazooka, then drag back from Pedro and let go.", pedro, onPedro, Gestures.SWIPE, true, VladBalloon.TOP),
                Task("MOVE SCREEN", "Boom! When your turn is back, drag the screen to look around.", null, Vector3.zero, Gestures.SWIPE, false, VladBalloon.TOP),
                Task("WEAPONS", "Nice view. Your weapons are ready again.", null, Vector3.zero, Gestures.CLICK, false, VladBalloon.BOTTOM),
                Task("AIM", "Pick a weapon and hit the wall: drag back, let go.", pedro, onPedro, Gestures.SWIPE, true, VladBalloon.TOP),
                Task("AIR SUPPORT", "Now and then a plane drops a crate. Grab it!", crate, Vector3.zero, Gestures.CLICK, true, VladBalloon.BOTTOM),
                Task("END", "That's all. Now save the Mexicans!", null, Vector3.zero, Gestures.CLICK, false, VladBalloon.TOP),
            };
        }

        static TutorialTaskStruct Task(string name, string text, GameObject focus, Vector3 offset, Gestures next, bool vladOnRight, VladBalloon balloon) =>
            new TutorialTaskStruct
            {
                Name = name,
                Text = text,
                Focus = focus,
                FocusOffet = offset,
                FocusMovesCamera = focus != null,
                NextTaskGesture = next,
                VladOnRight = vladOnRight,
                VladBalloon = balloon,
            };
    }
}
