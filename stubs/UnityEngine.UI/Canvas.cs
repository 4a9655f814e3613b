// Stand-in for Unity's Canvas (UnityEngine namespace, UI module; Unity is not on this machine). Layout
// is not computed, so ForceUpdateCanvases has nothing to do; worldCamera is kept for
// RectTransformUtility (Tutorial.worldToUISpace).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] Camera m_WorldCamera;
        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
        public static void ForceUpdateCanvases() { }
    }
}
