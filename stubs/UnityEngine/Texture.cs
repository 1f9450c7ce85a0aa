// Stand-in for the Unity engine: Texture and Texture2D. A Texture2D keeps its pixels in memory
// and gives them back; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ATC_RGB4 = 35,
        ATC_RGBA8 = 36,
        ETC2_RGB = 45,
        ETC2_RGBA8 = 47
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Can't set the width of a texture."); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Can't set the height of a texture."); } }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private TextureFormat m_Format;
        private bool m_MipChain;

        private Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_Width = width;
            m_Height = height;
            m_Format = format;
            m_MipChain = mipmap;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get { return m_Format; } }

        public int mipmapCount
        {
            get
            {
                if (!m_MipChain) return 1;
                int count = 1, size = Math.Max(m_Width, m_Height);
                while (size > 1) { size >>= 1; count++; }
                return count;
            }
        }

        private int Index(int x, int y)
        {
            // Coordinates outside the texture wrap around (repeat mode).
            x = ((x % m_Width) + m_Width) % m_Width;
            // Wrap mode is ignored, so coordinates always repeat, even with TextureWrapMode.Clamp;
            // Unity clamps them to the edge in that mode.
            y = ((y % m_Height) + m_Height) % m_Height;
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        /// <summary>
        /// The mip level is ignored and the colours go to the full-size image; Unity writes only
        /// that mip level.
        /// </summary>
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() { return Array.ConvertAll(m_Pixels, c => (Color32)c); }
        /// <summary>
        /// The full-size image is read whatever miplevel is given, unlike Unity.
        /// </summary>
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }

        /// <summary>
        /// Apply does nothing here, so pixels stay readable even after makeNoLongerReadable is
        /// true; Unity uploads them and can free the readable copy.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Format = format;
            m_MipChain = hasMipMap;
            return Resize(width, height);
        }
    }
}
