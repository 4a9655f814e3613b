// Stand-in for Unity UI Extensions' SoftMaskScript (third-party package; not on this machine): keeps
// CutOff, which the tutorial sets to hide (1) or show (0) the spotlight hole. Nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        public float CutOff = 0;
    }
}
