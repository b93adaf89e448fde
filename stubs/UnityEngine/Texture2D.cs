// Stand-in for the engine's textures and sprites: no pixels are decoded; a texture keeps the image
// bytes it was given and hands them back when encoded; a sprite only holds its texture.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] data = new byte[0];

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data)
        {
            this.data = data;
            return data != null && data.Length > 0;
        }

        public byte[] EncodeToPNG() { return data; }
        public byte[] EncodeToJPG() { return data; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture };
        }
    }
}
