// Stand-in for TextMesh Pro (TMPro): UI text and dropdown that keep their values and draw nothing, and
// the input validator base that src/TMPro's validators derive from.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
    }

    public class TMP_Dropdown : Selectable
    {
        public int value;
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
