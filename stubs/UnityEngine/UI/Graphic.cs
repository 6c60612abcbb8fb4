// Stand-in for Unity UI's Graphic and MaskableGraphic: the base of drawn UI elements (colour kept, nothing drawn).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }
}
