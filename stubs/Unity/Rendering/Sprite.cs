// Stand-in for the Unity engine's Sprite (UnityEngine) and SpriteAtlas (UnityEngine.U2D): a sprite holds its texture
// and the rectangle of it that it shows; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}
