// Replacement for TextMesh Pro: the text component base, holding its text. Renders nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
