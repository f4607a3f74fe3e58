// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI (UI) and TextMeshPro (world text) hold their text; `screen` prints it.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
