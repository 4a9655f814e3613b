// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image and Text (Unity UI package; Unity is
// not on this machine). Nothing is drawn: the components keep the values the game sets and reads.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled }
        public Type type = Type.Simple;
        [SerializeField] float m_FillAmount = 1f;

        // The game shows its icons through overrideSprite; no image is given a sprite of its own.
        public Sprite overrideSprite { get; set; }
        // Clamped to 0..1 as in Unity; Movement waits for it to reach exactly 0.
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value; } }
    }
}
