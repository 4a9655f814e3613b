/*
 * Drives the in-game tutorial: a TaskManager steps through the inspector-set Flow of tasks, and
 * callbacks keyed on the current task's name change time scale, click blocking, gesture hints and
 * menu items as each task begins and ends. Game events such as turn end, aim drag and camera pan
 * finish the tasks that wait on them. A full-screen panel with a masked hole blocks clicks to the
 * game and highlights the task's focus, while Vlad's speech is advanced each frame from Update.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using BeltaFen.App.Game;
using BeltaFen.App.Game.Players.Components;

namespace BeltaFen.GUI.TutorialSystem
{
    public class Tutorial : MonoBehaviour
    {
        public TaskManager TaskManager = new TaskManager();
        public Animator TutorialAnimator;
        public Animator GesturesAnimator;
        public Canvas Canvas;
        public GameObject Hole;
        public SoftMaskScript HoleScript;
        public GameObject VladGO;

        [SubjectNerd.Utilities.Reorderable]
        public TutorialTaskStruct[] Flow;
        private Image Panel;
        public static Tutorial Instance;

        public Tutorial()
        {
            Instance = this;
        }

        private void Awake()
        {
            // Must be set before Vlad.Init, which reads VladGO and GesturesAnimator through
            // Instance.
            Instance = this;
            HoleScript = gameObject.GetComponent<SoftMaskScript>();
            Panel = gameObject.GetComponent<Image>();

            // 1 is the value used while no target is highlighted; ChangeHoleFocus sets 0 once the
            // hole sits over a target.
            HoleScript.CutOff = 1;

            Vlad.Init();

            // Every click on the tutorial panel goes to the task manager, which is how
            // click-to-continue steps advance.
            gameObject.GetComponent<Button>().onClick.AddListener(TaskManager.ClickOnPanel);

            var GestureRect = GesturesAnimator.gameObject.transform.parent.GetComponent<RectTransform>();

            // Add only queues the flow; OnBegin first runs from TaskManager.Update, after the
            // callbacks below are set.
            TaskManager.Add(Flow);
            TaskManager.OnBegin = () =>
            {
                // A task without a focus hides the hole so no spot is highlighted.
                if (TaskManager.CurrentTask.Focus == null)
                {
                    HoleScript.CutOff = 1;
                }

                // Resets the gesture hint each task so an earlier placement does not carry over;
                // the cases below may move it again.
                GestureRect.anchoredPosition = Vector2.zero;

                switch (TaskManager.CurrentTask.Name)
                {
                    // The first task starts the game loop itself.
                    case "ARROW":
                        GameCircle.Instance.StartGame();
                    break;
                    case "SELECT BAZOOKA":
                        // Time resumes and clicks reach the game, but manual camera drag is off
                        // and only the bazooka menu item stays enabled; the click hint is placed
                        // on the focus plus its offset, so this task needs a Focus.
                        Time.timeScale = 1;
                        EnableGameClick(true);
                        Camera2D.EnableManualDrag = false;
                        GesturesAnimator.gameObject.transform.parent.transform.position = worldToUISpace(Canvas, TaskManager.CurrentTask.Focus.transform.position + TaskManager.CurrentTask.FocusOffet);
                        GesturesAnimator.SetInteger("State", (int)Gestures.CLICK);

                        Game.MainMenu.DisableAllExcept("BAZOOKA");
                    break;
                    case "MOVE SCREEN":
                        Time.timeScale = 1;
                        TutorialAnimator.SetBool("On", false);
                        GesturesAnimator.SetInteger("State", (int)Gestures.SWIPE);
                        GameCircle.Instance.ShowTutorialFlag = false;
                        // An empty name enables no menu item, so only swiping the camera is left
                        // to do.
                        Game.MainMenu.DisableAllExcept(string.Empty);
                        EnableGameClick(true);
                        break;
                    case "AIM":
                        TutorialAnimator.SetBool("On", false);
                        GameCircle.Instance.ShowTutorialFlag = false;
                        GesturesAnimator.gameObject.transform.parent.transform.position = worldToUISpace(Canvas, TaskManager.CurrentTask.Focus.transform.position + TaskManager.CurrentTask.FocusOffet);
                        GesturesAnimator.SetInteger("State", (int)Gestures.SWIPE);
                    break;
                    case "END":
                        EnableGameClick(false);
                    break;
                }
            };

            TaskManager.OnEnd = () =>
            {
                switch (TaskManager.CurrentTask.Name)
                {
                    case "ARROW":
                        // Pauses the game after the first task; SELECT BAZOOKA sets the time scale
                        // back to 1 when it begins.
                        Time.timeScale = 0;
                    break;
                    case "SELECT BAZOOKA":
                    break;
                    case "MOVE SCREEN":
                        // Brings the tutorial overlay back and restores the weapon counts and main
                        // icons that were limited during the earlier steps.
                        TutorialAnimator.SetBool("On", true);
                        GameCircle.Instance.ShowTutorialFlag = true;
                        Game.MainMenu.UpdateWeaponIconNumbers();
                        Game.Instance.ShowMainIcons();
                        EnableGameClick(false);
                    break;
                    case "AIR SUPPORT":
                        GameObject.Find("Mexican").active = false;
                        TaskManager.CurrentTask.Focus.active = false;
                    break;
                    case "AIM":
                        TutorialAnimator.SetBool("On", true);
                        Time.timeScale = 0;
                        // Shows Vlad again; TutorialEvent hid him when the aim drag started.
                        Vlad.VladGameObject.active = true;
                    break;
                }
            };
        }

        void Start()
        {
            // Subscribes to game singletons, which must exist by Start; each handler only acts
            // when the current task is the one waiting for that event.
            GameCircle.Instance.TurnBasedEngine.OnTurnEndEvent += () =>
            {
                switch (TaskManager.CurrentTask.Name)
                {
                    case "AIM":
                        TaskManager.Finish();
                        break;
                }
            };

            Aim.Instance.OnBeginDragEvent += () =>
            {
                GesturesAnimator.SetInteger("State", (int)Gestures.IDLE);
                // Dragging the aim finishes SELECT BAZOOKA, or during AIM hides the hint and Vlad;
                // TutorialEvent switches on the current task name.
                TutorialEvent(TaskManager.CurrentTask.Name);               
            };

            Camera2D.Instance.PanOverEvent += () =>
            {
                switch (TaskManager.CurrentTask.Name)
                {
                    case "MOVE SCREEN":
                        TaskManager.Finish();
                        break;
                }
            };
        }

        void Update()
        {
            // The task manager updates before Vlad, so a task begun this frame can start its text
            // in the same frame.
            TaskManager.Update();
            Vlad.Update();
        }

        public void ChangeHoleFocus(GameObject _target, bool _move_camera)
        {
            if(_move_camera)
            {
                Camera2D.Focus(_target);
            }

            // When the hole is already over the target, it does not blink; it is only shown, in case
            // a task without focus hid it.
            if(Hole.transform.position == worldToUISpace(Canvas, _target.transform.position + TaskManager.CurrentTask.FocusOffet))
            {
                // CutOff 0 shows the hole.
                HoleScript.CutOff = 0;
                return;
            }

            HoleScript.CutOff = 1;
            // The hole hides, then after 0.1 s of unscaled time, which still passes while the time
            // scale is 0, it jumps to the target and shows again, giving a blink; the position is
            // computed at that moment, with the camera as it is then.
            TweenFactory.Tween("wait", 0f, 1f, .1f, TweenScaleFunctions.UnscaleTime, null, (t) => {
                Hole.transform.position = worldToUISpace(Canvas, _target.transform.position + TaskManager.CurrentTask.FocusOffet);
                HoleScript.CutOff = 0;
            }); 
                   
        }

        public void EnableGameClick(bool _active)
        {
            // A raycast target panel catches clicks and keeps them from the game, so enabling game
            // clicks turns it off.
            Panel.raycastTarget = !_active;
        }

        public void TutorialEvent(string _val)
        {
            switch (TaskManager.CurrentTask.Name)
            {
                case "SELECT BAZOOKA":
                    TaskManager.Finish();
                break;
                case "AIM":
                    GesturesAnimator.SetInteger("State", (int)Gestures.IDLE);
                    Vlad.VladGameObject.active = false;
                break;
            }
        }
   
        /// <summary>
        /// World point to screen through the main camera, then to a local point in the canvas
        /// rectangle using the canvas camera, then back to world space, giving a position that UI
        /// transforms can be set to.
        /// </summary>
        public Vector3 worldToUISpace(Canvas parentCanvas, Vector3 worldPos)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
            Vector2 movePos;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentCanvas.transform as RectTransform,
                screenPos, parentCanvas.worldCamera,
                out movePos);
            return parentCanvas.transform.TransformPoint(movePos);
        }
    }
}
