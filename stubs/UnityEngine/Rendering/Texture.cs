// Stand-in for Unity's textures (UnityEngine Texture, Texture2D, RenderTexture, ImageConversion, Graphics): real Color[] pixels; PNG/JPEG decoded by StbImageSharp.
// No renderer is rebuilt: Graphics.Blit copies (resampling) pixels, and with a material it does a plain box blur whose radius is
// the x of the material's first vector (else its first float), or a copy when the material holds neither. The screen reads as black.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture's pixels as Color arrays. A Texture2D holds a CPU copy and the copy last
    /// applied, and Blit reads the applied copy through GpuPixels. A RenderTexture allocates its
    /// array on first use, and both ReadPixels and Blit read and write it.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        // What the graphics side sees (for a Texture2D: the pixels as last applied).
        internal virtual Color[] GpuPixels => null;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        private Color[] uploaded;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        internal override Color[] GpuPixels => uploaded;

        internal void Allocate(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            pixels = new Color[w * h];
            if (format == TextureFormat.RGB24)
            {
                Array.Fill(pixels, Color.black);
            }
            uploaded = (Color[])pixels.Clone();
        }

        // RGB24 has no alpha channel: it always reads back opaque.
        private Color Store(Color c)
        {
            return format == TextureFormat.RGB24 ? new Color(c.r, c.g, c.b, 1f) : c;
        }

        public Color GetPixel(int x, int y)
        {
            x = ((x % m_Width) + m_Width) % m_Width;
            y = ((y % m_Height) + m_Height) % m_Height;
            return pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                pixels[y * m_Width + x] = Store(color);
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
                }
            }
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
        }

        // Uploads the CPU pixels: what Blit and anything drawing the texture see from now on.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            // Both arguments are ignored, so after Apply(true, true) the pixels can still be read
            // and written here, whereas Unity makes the texture unreadable.
            uploaded = (Color[])pixels.Clone();
        }

        // Reads from RenderTexture.active, or from the screen (black, nothing is drawn off-engine) when none is active.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            Color[] src = rt != null ? rt.GpuPixels : null;
            int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int sx = x0 + i, sy = y0 + j, dx = destX + i, dy = destY + j;
                    if (sx >= 0 && sy >= 0 && sx < sw && sy < sh && dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height)
                    {
                        pixels[dy * m_Width + dx] = Store(src != null ? src[sy * sw + sx] : Color.black);
                    }
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> pool = new List<RenderTexture>();
        private Color[] pixels;

        static RenderTexture()
        {
            Engine.Resetting += () =>
            {
                pool.Clear();
                active = null;
            };
        }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        internal override Color[] GpuPixels => pixels ??= new Color[m_Width * m_Height];

        public bool Create()
        {
            pixels ??= new Color[m_Width * m_Height];
            return true;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            int i = pool.FindIndex(t => t.m_Width == width && t.m_Height == height && t.depth == depthBuffer && t);
            if (i < 0)
            {
                return new RenderTexture(width, height, depthBuffer);
            }
            RenderTexture rt = pool[i];
            pool.RemoveAt(i);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !pool.Contains(temp))
            {
                pool.Add(temp);
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            var colors = new Color[img.Width * img.Height];
            for (int y = 0; y < img.Height; y++)
            {
                // The file's first row is the top one; Unity's row 0 is the bottom one.
                int row = (img.Height - 1 - y) * img.Width * 4;
                for (int x = 0; x < img.Width; x++)
                {
                    int p = row + x * 4;
                    colors[y * img.Width + x] = new Color(img.Data[p] / 255f, img.Data[p + 1] / 255f, img.Data[p + 2] / 255f, img.Data[p + 3] / 255f);
                }
            }
            // The texture keeps its own format here, while Unity switches it to RGB24 for a JPEG
            // or ARGB32 for a PNG. A texture made as RGB24 therefore loses the image's alpha
            // through Store, and markNonReadable is ignored.
            tex.Allocate(img.Width, img.Height);
            tex.SetPixels(colors);
            tex.Apply();
            return true;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null, -1);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (dest == null)
            {
                // A null dest just returns here, whereas Unity blits to the screen.
                return;
            }
            // RenderTexture.active is left as it was, unlike Unity, where dest becomes the active
            // render target after Blit.
            Color[] src = source.GpuPixels, dst = dest.GpuPixels;
            int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
            if (sw == dw && sh == dh)
            {
                Array.Copy(src, dst, dst.Length);
            }
            else
            {
                for (int y = 0; y < dh; y++)
                {
                    for (int x = 0; x < dw; x++)
                    {
                        dst[y * dw + x] = Sample(src, sw, sh, (x + 0.5f) * sw / dw - 0.5f, (y + 0.5f) * sh / dh - 0.5f, source.filterMode);
                    }
                }
            }
            int radius = mat == null ? 0 : (int)MathF.Round(MathF.Abs(mat.BlurSize()));
            if (radius > 0)
            {
                var rowsBlurred = new Color[dst.Length];
                BoxPass(dst, rowsBlurred, dw, dh, 1, dw, radius);
                BoxPass(rowsBlurred, dst, dh, dw, dw, 1, radius);
            }
        }

        private static Color Sample(Color[] p, int w, int h, float u, float v, FilterMode mode)
        {
            if (mode == FilterMode.Point)
            {
                return p[Math.Clamp((int)MathF.Round(v), 0, h - 1) * w + Math.Clamp((int)MathF.Round(u), 0, w - 1)];
            }
            int x0 = (int)MathF.Floor(u), y0 = (int)MathF.Floor(v);
            float fx = u - x0, fy = v - y0;
            int xa = Math.Clamp(x0, 0, w - 1), xb = Math.Clamp(x0 + 1, 0, w - 1);
            int ya = Math.Clamp(y0, 0, h - 1), yb = Math.Clamp(y0 + 1, 0, h - 1);
            Color top = Color.LerpUnclamped(p[ya * w + xa], p[ya * w + xb], fx);
            Color bottom = Color.LerpUnclamped(p[yb * w + xa], p[yb * w + xb], fx);
            return Color.LerpUnclamped(top, bottom, fy);
        }

        // One box-blur direction over `lines` lines of `len` pixels (running sum, edges clamped).
        private static void BoxPass(Color[] src, Color[] dst, int len, int lines, int step, int lineStep, int r)
        {
            float n = 2 * r + 1;
            for (int l = 0; l < lines; l++)
            {
                int o = l * lineStep;
                Color sum = default;
                for (int k = -r; k <= r; k++)
                {
                    sum += src[o + Math.Clamp(k, 0, len - 1) * step];
                }
                for (int i = 0; i < len; i++)
                {
                    dst[o + i * step] = sum / n;
                    sum += src[o + Math.Min(i + r + 1, len - 1) * step] - src[o + Math.Max(i - r, 0) * step];
                }
            }
        }
    }
}
