// A plain stand-in for TextMesh Pro, written for this project: the members the game calls, and it
// draws no text.
namespace TMPro
{
    public enum FontStyles { Normal, Bold }

    public class TextMeshProFont : UnityEngine.Object
    {
    }

    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
        public TextMeshProFont font;
        public FontStyles fontStyle;
        public float fontSize;
    }
}
