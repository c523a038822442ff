// Stand-in for TextMeshPro: the TMPro text component as a plain data holder.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value; }
        public void SetText(string sourceText) => m_text = sourceText;
    }
}
