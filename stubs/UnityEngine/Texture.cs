// Stand-in for Unity's Texture, Texture2D and RenderTexture (plain: sizes and kept bytes; no pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width, _height;

        public virtual int width { get => _width; set => _width = value; }
        public virtual int height { get => _height; set => _height = value; }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] _bytes;

        public Texture2D(int width, int height) { _width = width; _height = height; }

        // Keeps the bytes; a PNG header gives the size (nothing is decoded).
        public bool LoadImage(byte[] data)
        {
            if (data is null || data.Length == 0) return false;
            _bytes = data;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                _width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                _height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { _width = width; _height = height; }
    }
}
