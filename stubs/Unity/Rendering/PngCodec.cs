// Stand-in for the Unity engine's PNG image codec (behind UnityEngine.ImageConversion): a small real PNG writer
// (RGBA8, filter 0, zlib) and reader (grey, RGB, palette, grey+alpha, RGBA; 1-16 bits; filters 0-4; not interlaced).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = BuildCrcTable();

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        static uint Crc(byte[] type, byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in type) c = CrcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            foreach (byte b in data) c = CrcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        // Pixels come bottom row first, as the texture holds them; PNG rows go top first.
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);

            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        int o = 1 + x * 4;
                        row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b; row[o + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }

            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static uint ReadUInt(byte[] d, int o) => (uint)(d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]);

        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            try
            {
                return Decode(data, ref width, ref height, ref pixels);
            }
            catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                return false;
            }
        }

        static bool Decode(byte[] data, ref int width, ref int height, ref Color32[] pixels)
        {
            if (data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;

            int depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null, trns = null;
            var idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = (int)ReadUInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (length < 0 || body + length > data.Length) return false;
                switch (type)
                {
                    case "IHDR":
                        width = (int)ReadUInt(data, body);
                        height = (int)ReadUInt(data, body + 4);
                        depth = data[body + 8];
                        colorType = data[body + 9];
                        interlace = data[body + 12];
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, body, palette, 0, length);
                        break;
                    case "tRNS":
                        trns = new byte[length];
                        Array.Copy(data, body, trns, 0, length);
                        if (colorType == 3) paletteAlpha = trns;
                        break;
                    case "IDAT":
                        idat.Write(data, body, length);
                        break;
                }
                pos = body + length + 4;
                if (type == "IEND") break;
            }

            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            // Interlaced images are refused here, so LoadImage returns false for them, while
            // Unity's own loader reads interlaced PNGs.
            if (width <= 0 || height <= 0 || channels == 0 || interlace != 0) return false;
            if (depth != 1 && depth != 2 && depth != 4 && depth != 8 && depth != 16) return false;
            if (colorType == 3 && palette == null) return false;

            int bitsPerPixel = channels * depth;
            int rowBytes = (width * bitsPerPixel + 7) / 8;
            int filterStep = Math.Max(1, bitsPerPixel / 8);
            byte[] raw = Inflate(idat.ToArray(), (rowBytes + 1) * height);
            if (raw == null) return false;

            pixels = new Color32[width * height];
            var prev = new byte[rowBytes];
            var cur = new byte[rowBytes];
            int max = (1 << depth) - 1;
            var s = new int[channels];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (rowBytes + 1)];
                Array.Copy(raw, y * (rowBytes + 1) + 1, cur, 0, rowBytes);
                if (!Unfilter(filter, cur, prev, filterStep)) return false;

                int outRow = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    for (int c = 0; c < channels; c++) s[c] = Sample(cur, (x * channels + c), depth);
                    pixels[outRow + x] = ToColor(colorType, s, depth, max, palette, paletteAlpha, trns);
                }
                (prev, cur) = (cur, prev);
            }
            return true;
        }

        static byte[] Inflate(byte[] compressed, int expected)
        {
            var output = new byte[expected];
            using var z = new ZLibStream(new MemoryStream(compressed), CompressionMode.Decompress);
            int read = 0;
            while (read < expected)
            {
                int n = z.Read(output, read, expected - read);
                if (n == 0) return null;
                read += n;
            }
            return output;
        }

        static bool Unfilter(int filter, byte[] cur, byte[] prev, int step)
        {
            for (int i = 0; i < cur.Length; i++)
            {
                int a = i >= step ? cur[i - step] : 0;
                int b = prev[i];
                int c = i >= step ? prev[i - step] : 0;
                int add;
                switch (filter)
                {
                    case 0: add = 0; break;
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) >> 1; break;
                    case 4:
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default: return false;
                }
                cur[i] = (byte)(cur[i] + add);
            }
            return true;
        }

        // The index-th sample of a row at the given bit depth, as its raw value.
        static int Sample(byte[] row, int index, int depth)
        {
            if (depth == 8) return row[index];
            if (depth == 16) return row[index * 2] << 8 | row[index * 2 + 1];
            int bit = index * depth;
            return (row[bit >> 3] >> (8 - depth - (bit & 7))) & ((1 << depth) - 1);
        }

        static Color32 ToColor(int colorType, int[] s, int depth, int max, byte[] palette, byte[] paletteAlpha, byte[] trns)
        {
            byte Scale(int v) => depth == 16 ? (byte)(v >> 8) : (byte)(v * 255 / max);
            int Trns(int i) => trns[i * 2] << 8 | trns[i * 2 + 1];
            switch (colorType)
            {
                case 0:
                {
                    byte g = Scale(s[0]);
                    byte alpha = trns != null && trns.Length >= 2 && s[0] == Trns(0) ? (byte)0 : (byte)255;
                    return new Color32(g, g, g, alpha);
                }
                case 2:
                {
                    byte alpha = trns != null && trns.Length >= 6 && s[0] == Trns(0) && s[1] == Trns(1) && s[2] == Trns(2) ? (byte)0 : (byte)255;
                    return new Color32(Scale(s[0]), Scale(s[1]), Scale(s[2]), alpha);
                }
                case 3:
                {
                    int i = s[0];
                    byte alpha = paletteAlpha != null && i < paletteAlpha.Length ? paletteAlpha[i] : (byte)255;
                    return new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], alpha);
                }
                case 4:
                {
                    byte g = Scale(s[0]);
                    return new Color32(g, g, g, Scale(s[1]));
                }
                default:
                    return new Color32(Scale(s[0]), Scale(s[1]), Scale(s[2]), Scale(s[3]));
            }
        }
    }
}
