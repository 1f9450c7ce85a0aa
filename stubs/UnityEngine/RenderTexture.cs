// Stand-in for the Unity engine: RenderTexture, Cubemap and Sprite. A render texture keeps its
// size, format and settings; temporary ones come from a pool and go back to it. No GPU surface
// exists and nothing is rendered into them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        RGB565 = 4,
        Default = 7,
        DefaultHDR = 9
    }

    public enum RenderTextureReadWrite
    {
        Default = 0
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

        private int m_Depth;
        private RenderTextureFormat m_Format;
        private RenderTextureReadWrite m_ReadWrite;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
            m_ReadWrite = readWrite;
        }

        public int depth { get { return m_Depth; } }
        public RenderTextureFormat format { get { return m_Format; } }
        public int antiAliasing { get; set; } = 1;
        public bool generateMips { get; set; }

        /// <summary>Would allocate the GPU surface now: there is none to make.</summary>
        public bool Create() { return true; }

        /// <summary>A free pooled texture of that size and format, or a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture found = s_FreeTemporaries.Find(t => t.m_Width == width && t.m_Height == height && t.m_Depth == depthBuffer && t.m_Format == format);
            if (found != null)
            {
                s_FreeTemporaries.Remove(found);
                return found;
            }
            return new RenderTexture(width, height, depthBuffer, format, RenderTextureReadWrite.Default);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_FreeTemporaries.Contains(temp)) s_FreeTemporaries.Add(temp);
        }
    }

    public sealed class Cubemap : Texture
    {
        private Cubemap() { }
    }

    /// <summary>A region of a texture; the host part or a scene builder makes them.</summary>
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect textureRect { get { return m_Rect; } }
    }
}
