using UnityEngine;
using TMPro;

namespace BeltaFen.GUI.TutorialSystem
{
    /// <summary>
    /// One of Vlad's talk balloons and the text inside it.
    /// </summary>
    public struct TalkBalloonStruct
    {
        public GameObject GameObject;
        public TextMeshProUGUI TextMeshProUGUI;
    }
}
