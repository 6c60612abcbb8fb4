// Stand-in for Unity UI's Text: a text line (kept, not drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}
