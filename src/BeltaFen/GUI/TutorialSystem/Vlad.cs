/*
 * Types tutorial text into one of four speech balloons around the Vlad character, one character at
 * a time. Init, called from Tutorial.Awake, caches the character, the gesture animator and the
 * four balloons found by child name; Say clears a balloon and starts a line; Update, called each
 * frame by Tutorial, appends characters and marks the current task WAITING once the line is
 * complete. The balloon used depends on the side Vlad is snapped to and the current task's balloon
 * setting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeltaFen.GUI.TutorialSystem
{
    public class Vlad : MonoBehaviour
    {
        static RectTransform RectTransform;
        public static GameObject VladGameObject;
        static Animator GesturesAnimator;

        static List<TalkBalloonStruct> TalkBalloon = new List<TalkBalloonStruct>();

        static bool VladSaying = false;
        /// <summary>
        /// Non-null only while a line is still being typed; null means idle.
        /// </summary>
        static string SayingText = null;
        static int SayingIndex = 0;
        /// <summary>
        /// Delay per typed character, in seconds; below fixedDeltaTime one character is typed each
        /// frame.
        /// </summary>
        static float SayingSpeed = 0.005f;
        /// <summary>
        /// Starts at 0, so the first character appears on the first Update after Say.
        /// </summary>
        static float SayingTimer = 0;
    

        public static void Init()
        {
            VladGameObject = Tutorial.Instance.VladGO;
            GesturesAnimator = Tutorial.Instance.GesturesAnimator;
            RectTransform = VladGameObject.GetComponent<RectTransform>();

            // The list is rebuilt, so a repeated Init does not add duplicates. GetCurrentBallon
            // relies on this order: 0 Up Left, 1 Up Right, 2 Bottom Right, 3 Bottom Left.
            TalkBalloon = new List<TalkBalloonStruct>();
            TalkBalloon.Add(new TalkBalloonStruct
            {
                GameObject = VladGameObject.transform.Find("Talk Balloon").Find("Up Left").gameObject,
                TextMeshProUGUI = VladGameObject.transform.Find("Talk Balloon").Find("Up Left").Find("Text").GetComponent<TMPro.TextMeshProUGUI>()
            });

            TalkBalloon.Add(new TalkBalloonStruct
            {
                GameObject = VladGameObject.transform.Find("Talk Balloon").Find("Up Right").gameObject,
                TextMeshProUGUI = VladGameObject.transform.Find("Talk Balloon").Find("Up Right").Find("Text").GetComponent<TMPro.TextMeshProUGUI>()
            });

            TalkBalloon.Add(new TalkBalloonStruct
            {
                GameObject = VladGameObject.transform.Find("Talk Balloon").Find("Bottom Right").gameObject,
                TextMeshProUGUI = VladGameObject.transform.Find("Talk Balloon").Find("Bottom Right").Find("Text").GetComponent<TMPro.TextMeshProUGUI>()
            });

            TalkBalloon.Add(new TalkBalloonStruct
            {
                GameObject = VladGameObject.transform.Find("Talk Balloon").Find("Bottom Left").gameObject,
                TextMeshProUGUI = VladGameObject.transform.Find("Talk Balloon").Find("Bottom Left").Find("Text").GetComponent<TMPro.TextMeshProUGUI>()
            });
        }

        public static void Update()
        {
            if(SayingText != null)
            {
                // Goes down by a fixed step per call, not by real frame time or Time.timeScale, so
                // typing keeps going while the tutorial has the game paused.
                SayingTimer -= Time.fixedDeltaTime;
                if (SayingTimer < 0)
                {
                    // The balloon is chosen again for each character, so a snap change mid-line
                    // moves the text to the new balloon.
                    var current = GetCurrentBallon();
                    var user_text = current.TextMeshProUGUI;

                    // At most one character is typed per frame, so the real speed is limited by the
                    // frame rate, not by SayingSpeed.
                    user_text.text += SayingText[SayingIndex];
                    SayingIndex++;

                    SayingTimer = SayingSpeed;

                    // After the last character, typing stops, the task waits for input, and the
                    // click hint shows if the next step expects a click.
                    if (SayingText.Length <= SayingIndex)
                    {
                        SayingText = null;

                        Tutorial.Instance.TaskManager.CurrentTask.TaskProgress = TaskProgress.WAITING;

                        if (Tutorial.Instance.TaskManager.CurrentTask.NextTaskGesture == Gestures.CLICK)
                        {
                            GesturesAnimator.SetInteger("State", (int)Gestures.CLICK);
                        }
                    }
                }
            }
        }

        public static void Say(string _txt)
        {
            // The timer is not reset here; it only counts down while a line is being typed.
            SayingIndex = 0;

            var current = GetCurrentBallon();
            var user_text = current.TextMeshProUGUI;

            user_text.text = string.Empty;
            current.GameObject.active = true;

            SayingText = _txt;
        }

        public static void Snap2Right()
        {
            Snap(true);
        }

        public static void Snap2Left()
        {
            Snap(false);
        }

        /// <summary>
        /// All four are hidden, then one is shown. A pivot of (1,0) is the right snap, which picks
        /// Up Left for TOP and Bottom Left otherwise, putting the balloon on the inner side; any
        /// other pivot, such as the left snap, picks Up Right or Bottom Right.
        /// </summary>
        static TalkBalloonStruct GetCurrentBallon()
        {
            TalkBalloon[0].GameObject.active = false;
            TalkBalloon[1].GameObject.active = false;
            TalkBalloon[2].GameObject.active = false;
            TalkBalloon[3].GameObject.active = false;

            if (RectTransform.pivot.Equals(new Vector2(1, 0)))
            {
                if (Tutorial.Instance.TaskManager.CurrentTask.VladBalloon == VladBalloon.TOP)
                {
                    TalkBalloon[0].GameObject.active = true;
                    return TalkBalloon[0];
                }
                else
                {
                    TalkBalloon[3].GameObject.active = true;
                    return TalkBalloon[3];
                }
            }
            else
            {             
                if (Tutorial.Instance.TaskManager.CurrentTask.VladBalloon == VladBalloon.TOP)
                {
                    TalkBalloon[1].GameObject.active = true;
                    return TalkBalloon[1];
                }
                else
                {
                    TalkBalloon[2].GameObject.active = true;
                    return TalkBalloon[2];
                }
            }
        }

        /// <summary>
        /// Anchors at 2% or 98% of the parent's width along the bottom edge, with the pivot at the
        /// matching bottom corner, so the character sits inside that side; GetCurrentBallon reads
        /// this pivot.
        /// </summary>
        static void Snap(bool _right)
        {
            if(!_right)
            {
                RectTransform.anchorMax = new Vector2(0.02f, 0);
                RectTransform.anchorMin = new Vector2(0.02f, 0);
                RectTransform.pivot = new Vector2(0, 0);
            }
            else
            {
                RectTransform.anchorMax = new Vector2(0.98f, 0);
                RectTransform.anchorMin = new Vector2(0.98f, 0);
                RectTransform.pivot = new Vector2(1, 0);
            }
        }
    }
}
