// Stand-in for TextMeshPro's TextMeshProUGUI (TMPro): a UI text, held not rendered.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
