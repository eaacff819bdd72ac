/*
 * Copies, resizes and encodes Unity textures, and picks compression formats from feature flags.
 * The Copy overloads chain: a Texture is blitted with scale and offset into a temporary
 * RenderTexture. That texture is read back into a new Texture2D and then released. EncodeTexture
 * maps an encoding value to a JPG quality or to PNG.
 */
using PrinoNo.CoreLib.Runtime.Enumerations;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
    public static class TexturesUtil
    {
        private const int Quality25 = 25;
        private const int Quality50 = 50;
        private const int Quality75 = 75;
        private const int Quality100 = 100;
        
        /// <summary>
        /// colors must hold width × height entries; Apply uploads the change to the GPU.
        /// </summary>
        public static void ApplyColors(Texture2D texture, Color32[] colors)
        {
            texture.SetPixels32(colors);
            texture.Apply();
        }
        
        public static Texture2D Copy(this Texture source, Vector2Int resultSize, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            // A scale of one and an offset of zero blit the whole source, so this only resizes it
            // to resultSize.
            return Copy(source, resultSize, Vector2.one, Vector2.zero, format, mipChain);
        }

        public static Texture2D Copy(this Texture source, Vector2Int resultSize, Vector2 scale, Vector2 offset, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            var result = RenderTexture.GetTemporary(resultSize.x, resultSize.y);
            Graphics.Blit(source, result, scale, offset);
            var copy = Copy(result, format, mipChain);
            // Released only after the readback, because Copy reads from it.
            RenderTexture.ReleaseTemporary(result);
            return copy;
        }

        public static Texture2D Copy(RenderTexture source, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            var copy = new Texture2D(source.width, source.height, format, mipChain);
            Copy(source, copy);
            return copy;
        }
        
        public static void Copy(this RenderTexture source, Texture2D destination, int destinationX = 0, int destinationY = 0)
        {
            // ReadPixels reads from RenderTexture.active, so source is made active for the read
            // and the previous active texture is restored afterwards.
            var active = RenderTexture.active;
            RenderTexture.active = source;
            destination.ReadPixels(new Rect(0, 0, source.width, source.height), destinationX, destinationY);
            destination.Apply();
            RenderTexture.active = active;
        }

        public static byte[] EncodeTexture(this Texture2D texture, TextureEncoding encoding)
        {
            // Encoding values not listed fall back to PNG.
            return encoding switch
            {
                TextureEncoding.JpgQuality25 => texture.EncodeToJPG(Quality25),
                TextureEncoding.JpgQuality50 => texture.EncodeToJPG(Quality50),
                TextureEncoding.JpgQuality75 => texture.EncodeToJPG(Quality75),
                TextureEncoding.JpgQuality100 => texture.EncodeToJPG(Quality100),
                TextureEncoding.Png => texture.EncodeToPNG(),
                _ => texture.EncodeToPNG()
            };
        }

        public static TextureFormat GetTextureFormat(TextureFeatures features, bool isDesktop)
        {
            var isTransparent = features.HasFlag(TextureFeatures.Transparent);
            var isCompressedHq = features.HasFlag(TextureFeatures.CompressedHq);
            var isCompressedLq = features.HasFlag(TextureFeatures.CompressedLq);

            // Uncompressed overrides every other flag. On desktop, Normal gives BC5, opaque non-HQ
            // textures give DXT1, and the rest give BC7. Elsewhere, HQ gives ASTC 6x6, LQ gives
            // 12x12 and otherwise 8x8, with Transparent and Normal ignored. For example, desktop
            // Transparent gives BC7, and mobile HQ plus LQ gives 6x6.
            if (features.HasFlag(TextureFeatures.Uncompressed))
                return !isTransparent ? TextureFormat.RGB24 : TextureFormat.ARGB32;
            if (isDesktop)
            {
                if (features.HasFlag(TextureFeatures.Normal))
                    return TextureFormat.BC5;
                return !isTransparent && !isCompressedHq ? TextureFormat.DXT1 : TextureFormat.BC7;
            }

            if (isCompressedHq) return TextureFormat.ASTC_6x6;
            return !isCompressedLq ? TextureFormat.ASTC_8x8 : TextureFormat.ASTC_12x12;
        }

        public static Vector2Int GetTextureSize(this Texture texture)
        {
            return new Vector2Int(texture.width, texture.height);
        }
    }
}
