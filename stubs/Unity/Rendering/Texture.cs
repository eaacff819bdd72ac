// Stand-in for the Unity engine's textures (UnityEngine: Texture, Texture2D, RenderTexture, Cubemap, TextureFormat, TextureWrapMode,
// ImageConversion): a texture is an 8-bit RGBA pixel array of its size (row 0 at the bottom); PNG encode/decode is real.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT1 = 10,
        BGRA32 = 14,
        RGBAHalf = 17,
        BC7 = 25,
        BC5 = 27,
        ASTC_6x6 = 50,
        ASTC_8x8 = 51,
        ASTC_12x12 = 53,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
    }

    public class Texture : Object
    {
        int w, h;
        internal int faces = 1;
        // Null until a size is set; pixels are stored face after face, each bottom row first.
        internal Color32[] pixels;

        public virtual int width { get => w; set => SetSize(value, h); }
        public virtual int height { get => h; set => SetSize(w, value); }
        public int mipmapCount { get; internal set; } = 1;
        // Held only: samples here always clamp at the edges.
        public TextureWrapMode wrapModeU { get; set; }
        public TextureWrapMode wrapModeV { get; set; }

        internal void SetSize(int width, int height)
        {
            w = Math.Max(0, width);
            h = Math.Max(0, height);
            pixels = new Color32[w * h * faces];
        }

        internal static int MipCount(int width, int height, bool mipChain)
        {
            if (!mipChain) return 1;
            int count = 1;
            for (int size = Math.Max(width, height); size > 1; size >>= 1) count++;
            return count;
        }

        internal static Color32 ToColor32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        internal static Color ToColor(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        internal Color32 Texel(int x, int y)
        {
            if (pixels == null || w == 0 || h == 0) return default;
            x = Math.Clamp(x, 0, w - 1);
            y = Math.Clamp(y, 0, h - 1);
            return pixels[y * w + x];
        }

        // Bilinear sample at uv in [0,1] with clamped edges, as a texture read by a shader.
        internal Color Sample(float u, float v)
        {
            if (pixels == null || w == 0 || h == 0) return new Color(0f, 0f, 0f, 0f);
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color c00 = ToColor(Texel(x0, y0)), c10 = ToColor(Texel(x0 + 1, y0));
            Color c01 = ToColor(Texel(x0, y0 + 1)), c11 = ToColor(Texel(x0 + 1, y0 + 1));
            return Color.LerpUnclamped(Color.LerpUnclamped(c00, c10, tx), Color.LerpUnclamped(c01, c11, tx), ty);
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Reinitialize(width, height, textureFormat, mipChain);
        }

        public TextureFormat format { get; private set; }

        public bool Reinitialize(int width, int height) => Reinitialize(width, height, format, mipmapCount > 1);

        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            SetSize(width, height);
            mipmapCount = MipCount(width, height, hasMipMap);
            return true;
        }

        // Formats without an alpha channel read back as opaque.
        Color32 Stored(Color32 c)
        {
            if (format == TextureFormat.RGB24 || format == TextureFormat.DXT1) c.a = 255;
            return c;
        }

        /// <summary>
        /// Out-of-range coordinates are clamped to the edge whatever the wrap mode, whereas Unity
        /// repeats them when the texture's wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => ToColor(Texel(x, y));

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = Stored(ToColor32(color));
        }

        public Color[] GetPixels()
        {
            var result = new Color[pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = ToColor(pixels[i]);
            return result;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            CheckLength(colors.Length);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(ToColor32(colors[i]));
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckLength(colors.Length);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        void CheckLength(int length)
        {
            if (length < pixels.Length)
                throw new ArgumentException("Texture2D: array of " + length + " colours is smaller than " + width + "x" + height);
        }

        // Raw bytes in the texture's layout; only uncompressed 8-bit formats can be read this way.
        public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) where T : struct
        {
            // Any mip level other than 0 is ignored without error, since this stub keeps a single
            // level; Unity writes the data into the given mip level.
            if (mipLevel != 0) return;
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data, sourceDataStartIndex, data.Length - sourceDataStartIndex));
            int size = format switch
            {
                TextureFormat.RGB24 => 3,
                TextureFormat.RGBA32 or TextureFormat.ARGB32 or TextureFormat.BGRA32 => 4,
                _ => throw new NotSupportedException("SetPixelData: format " + format + " is not held as raw bytes here"),
            };
            if (bytes.Length < pixels.Length * size)
                throw new ArgumentException("SetPixelData: not enough data for " + width + "x" + height + " " + format);
            for (int i = 0; i < pixels.Length; i++)
            {
                ReadOnlySpan<byte> p = bytes.Slice(i * size, size);
                pixels[i] = format switch
                {
                    TextureFormat.RGB24 => new Color32(p[0], p[1], p[2], 255),
                    TextureFormat.ARGB32 => new Color32(p[1], p[2], p[3], p[0]),
                    TextureFormat.BGRA32 => new Color32(p[2], p[1], p[0], p[3]),
                    _ => new Color32(p[0], p[1], p[2], p[3]),
                };
            }
        }

        // There is no GPU format to compress into: the pixels are kept as they are.
        public void Compress(bool highQuality) { }

        // Mip levels are not kept apart, so there is nothing more to upload.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Copies from the active render texture; with none active the blank screen is read.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    int fx = sx + x, fy = sy + y;
                    bool inside = from != null && fx >= 0 && fy >= 0 && fx < from.width && fy < from.height;
                    pixels[dy * width + dx] = Stored(inside ? from.Texel(fx, fy) : default);
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            SetSize(width, height);
            this.depth = depth;
        }

        internal RenderTexture(int width, int height, int depth, int faces)
        {
            this.faces = faces;
            SetSize(width, height);
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;

        /// <summary>
        /// Each call makes a new render texture, while Unity hands back released temporaries from a
        /// pool, so two calls here never return the same object.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp) active = null;
            temp?.Release();
        }

        // The contents are dropped; the texture reads blank afterwards.
        public void Release()
        {
            if (pixels != null) SetSize(width, height);
        }
    }

    public class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            faces = 6;
            SetSize(width, width);
            this.format = format;
            mipmapCount = MipCount(width, width, mipChain);
        }

        public TextureFormat format { get; }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => PngCodec.Encode(tex.width, tex.height, tex.pixels);

        // No JPEG codec is kept here: the bytes are a PNG of the same pixels, which LoadImage reads back.
        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75) => EncodeToPNG(tex);

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // Only PNG bytes are decoded here, and JPEG data gives false, whereas Unity's
            // LoadImage reads JPEG as well; the output of EncodeToJPG still loads because it is
            // PNG in this stub.
            if (data == null || !PngCodec.TryDecode(data, out int width, out int height, out Color32[] decoded))
                return false;
            tex.Reinitialize(width, height, TextureFormat.RGBA32, tex.mipmapCount > 1);
            Array.Copy(decoded, tex.pixels, decoded.Length);
            return true;
        }
    }
}
