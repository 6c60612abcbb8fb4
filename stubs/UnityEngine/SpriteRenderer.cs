// Stand-in for Unity's SpriteRenderer: draws a sprite in the world (nothing is drawn here; the values are kept).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
