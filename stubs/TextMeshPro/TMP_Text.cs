// Stand-in for TextMeshPro's TMP_Text (TMPro): the text both text components hold.
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Nothing is rendered; the example host reads text to print the screen. The text is
    /// serialized, so a copied prefab keeps its texts.
    /// </summary>
    public abstract class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        // Nothing is drawn, so the colour the scripts set is not kept.
        public Color color
        {
            set { }
        }
    }
}
