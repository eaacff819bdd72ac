/*
 * Loads image files into textures and prepares native savers for PNG images or MP4 videos under
 * Paths.PathToSave. Saved file names are the current local time in ticks plus the extension.
 */
using System;
using System.IO;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Constants;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime;
using PrinoNo.NativeLib.Runtime.Components;
using UnityEngine;

namespace SelviVio.Runtime.App.Utils
{
    public static class MediaFileUtil
    {
        private const string MessageIdImageFile = "lnch.BetterImageFile";
        private const string ButtonId = "cmn.Ok";

        public static void LoadTexture(string path, Action<Texture2D> onLoaded)
        {
            // A null or empty path does nothing: no callback runs and no message is shown.
            if (path?.Length > 0)
            {
                NativeWrapper.LoadTextureFile(path, ActionTexture);

                void ActionTexture(Texture2D texture)
                {
                    // A null texture means loading failed. The caller's callback is then skipped
                    // and a message is shown instead.
                    if (texture != null)
                    {
                        onLoaded.SafeInvoke(texture);
                    }
                    else
                    {
                        Message.Show(MessageIdImageFile, ButtonId);
                    }
                }
            }
        }

        public static void PrepareSaver(NativeFileSaver saver, Texture2D texture)
        {
            // The texture is encoded to PNG bytes in memory, and those bytes go to the saver; the
            // video overload passes the source path instead.
            var data = texture.EncodeToPNG();
            var fileName = GetFileName(".png");
            var path = Path.Combine(Paths.PathToSave, fileName);

            saver.Set(data, path);
        }

        public static void PrepareSaver(NativeFileSaver saver, string videoPath)
        {
            var fileName = GetFileName(".mp4");
            var path = Path.Combine(Paths.PathToSave, fileName);

            saver.Set(videoPath, path);
        }

        private static string GetFileName(string extension)
        {
            // Ticks count 100-nanosecond intervals, so names are all digits, currently an 18-digit
            // number followed by the extension.
            return DateTime.Now.Ticks + extension;
        }
    }
}
