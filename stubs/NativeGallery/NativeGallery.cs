// Stand-in for the NativeGallery plug-in: loading an image file from a path into a texture, done at once from the file's bytes (the size limit and colour space are not applied).
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

public static class NativeGallery
{
    public static Task<Texture2D> LoadImageAtPathAsync(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (!File.Exists(imagePath))
        {
            return Task.FromResult<Texture2D>(null);
        }

        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, generateMipmaps);
        var loaded = texture.LoadImage(File.ReadAllBytes(imagePath), markTextureNonReadable);
        return Task.FromResult(loaded ? texture : null);
    }
}
