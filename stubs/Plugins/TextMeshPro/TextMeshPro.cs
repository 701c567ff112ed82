// Replacement for TextMesh Pro: TextMeshPro, the world-space text component.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
