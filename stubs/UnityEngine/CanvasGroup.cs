// Stand-in for Unity's CanvasGroup: the alpha of a UI subtree (kept, nothing drawn).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
