// Stand-in for TextMeshPro's TMP_Text (TMPro): the text and colour both text components hold.
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Nothing is rendered; the example host reads text and color to print the screen. Both are
    /// serialized, so a copied prefab keeps its texts.
    /// </summary>
    public abstract class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private Color m_color = Color.white;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }
    }
}
