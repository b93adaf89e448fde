// Stand-in for the engine's Texture2D: no pixels are decoded; the texture keeps the image bytes
// it was given and hands them back when encoded.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        byte[] data = new byte[0];

        public Texture2D(int width, int height) { }

        public bool LoadImage(byte[] data)
        {
            this.data = data;
            return data != null && data.Length > 0;
        }

        public byte[] EncodeToPNG() { return data; }
        public byte[] EncodeToJPG() { return data; }
    }
}
