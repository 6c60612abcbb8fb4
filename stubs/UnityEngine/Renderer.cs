// Stand-in for Unity's Renderer: the base of drawn components, switched on and off by enabled.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }
}
