// Stand-in for TextMeshPro's TextMeshPro component (TMPro): a text in the world, held not rendered.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
