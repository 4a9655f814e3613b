// Stand-in for TextMesh Pro's TMP_Text, TextMeshPro and TextMeshProUGUI (Unity package; not on this
// machine): they keep the text the game writes; the player's `show` reads it.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value; } }
    }

    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}
