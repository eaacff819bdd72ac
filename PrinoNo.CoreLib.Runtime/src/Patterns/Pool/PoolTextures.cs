/*
 * Recycles Texture2D objects in one static list. Get removes and returns the first released
 * texture with the same width, height, format and mip setting, or creates a new one. Release adds
 * any texture that isn't null. Reused textures keep their old pixels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Patterns.Pool
{
    public static class PoolTextures
    {
        private static readonly List<Texture2D> Free = new List<Texture2D>();

        public static Texture2D Get(int width, int height, TextureFormat format, bool mipChain = false)
        {
            for (int i = 0; i < Free.Count; i++)
            {
                Texture2D texture = Free[i];

                bool isRequestedSize = texture.width == width && texture.height == height;
                bool isRequestedFormat = texture.format == format;
                // A texture counts as having a mip chain when it has more than one mip level, so a
                // released texture without mips never serves a request with mipChain true.
                bool isRequestedMipChain = (texture.mipmapCount > 1) == mipChain;

                if (isRequestedSize && isRequestedFormat && isRequestedMipChain)
                {
                    Free.RemoveAt(i);
                    return texture;
                }
            }

            return new Texture2D(width, height, format, mipChain);
        }

        public static void Release(Texture2D texture)
        {
            if (texture != null)
            {
                Free.Add(texture);
            }
        }
    }
}
