// Stand-in for UnityEngine.UI's ScrollRect (Unity UI package; Unity is not on this machine): the
// content and viewport rects that MainMenu/InGameMap position through ScrollRectExtensions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        public bool horizontal = true;
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
    }
}
