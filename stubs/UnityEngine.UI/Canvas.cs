// Stand-in for Unity's Canvas (UnityEngine namespace, UI module; Unity is not on this machine). Layout
// is not computed, so ForceUpdateCanvases has nothing to do; every canvas is an overlay one, so
// worldCamera is null (RectTransformUtility then works in screen units, for Tutorial.worldToUISpace).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera => null;
        public static void ForceUpdateCanvases() { }
    }
}
