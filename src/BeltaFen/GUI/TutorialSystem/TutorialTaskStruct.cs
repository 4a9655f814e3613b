using System;
using UnityEngine;

namespace BeltaFen.GUI.TutorialSystem
{
    /// <summary>
    /// One step of the tutorial Flow. A class, so the progress written through
    /// TaskManager.CurrentTask is the Flow entry's own.
    /// </summary>
    [Serializable]
    public class TutorialTaskStruct
    {
        public string Name;
        public string Text;
        /// <summary>
        /// Vlad stands on the right (Snap2Right) when set, otherwise on the left.
        /// </summary>
        public bool VladOnRight;
        public VladBalloon VladBalloon;
        /// <summary>
        /// The hole goes over this object; none hides the hole.
        /// </summary>
        public GameObject Focus;
        public Vector3 FocusOffet;
        public bool FocusMovesCamera;
        /// <summary>
        /// CLICK: a click on the panel finishes the task once Vlad has finished talking; other
        /// tasks are finished by their game events.
        /// </summary>
        public Gestures NextTaskGesture;
        public TaskProgress TaskProgress;
    }

    public enum TaskProgress
    {
        NONE,
        SAYING,
        WAITING,
        DONE
    }

    /// <summary>
    /// Values of the gestures animator's "State" integer.
    /// </summary>
    public enum Gestures
    {
        IDLE = 0,
        CLICK = 1,
        SWIPE = 2
    }

    public enum VladBalloon
    {
        TOP,
        BOTTOM
    }
}
