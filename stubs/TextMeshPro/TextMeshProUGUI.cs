// Replacement of TextMeshPro's UI text component: it keeps its text and colours (color, faceColor)
// and formats SetText's "{0}" / "{0:N}" placeholders; nothing is drawn.
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private Color32 m_faceColor = new Color32(255, 255, 255, 255);

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Color32 faceColor
        {
            get { return m_faceColor; }
            set { m_faceColor = value; }
        }

        public void SetText(string text)
        {
            m_text = text;
        }

        /// <summary>
        /// Sets the text with each "{0}" replaced by arg0 as a whole number and each "{0:N}" by
        /// arg0 with N decimals; other text is kept as written.
        /// </summary>
        public void SetText(string text, float arg0)
        {
            if (text == null)
            {
                m_text = null;
                return;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{' && i + 2 < text.Length && text[i + 1] == '0')
                {
                    int decimals = 0;
                    int j = i + 2;
                    if (text[j] == ':')
                    {
                        j++;
                        while (j < text.Length && char.IsDigit(text[j]))
                        {
                            decimals = decimals * 10 + (text[j] - '0');
                            j++;
                        }
                    }
                    if (j < text.Length && text[j] == '}')
                    {
                        sb.Append(arg0.ToString("F" + decimals, CultureInfo.InvariantCulture));
                        i = j;
                        continue;
                    }
                }
                sb.Append(text[i]);
            }
            m_text = sb.ToString();
        }
    }
}
