// Stands in for TMPro.TextMeshProUGUI: a TextMesh Pro label on a canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
