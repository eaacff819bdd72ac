using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Services.Loading
{
    /// <summary>
    /// Loads pictures and texts by URL. Pictures are kept by URL until removed; waiters are called
    /// back each time the URLs they wait for have all finished loading, until they stop waiting.
    /// </summary>
    public class LoadingService : BaseService<LoadingService>
    {
        /// <summary>
        /// A finished URL whose loading failed is kept with a null texture.
        /// </summary>
        private static readonly Dictionary<string, Texture2D> TexturesByUrl = new Dictionary<string, Texture2D>();
        private static readonly HashSet<string> LoadingUrls = new HashSet<string>();
        private static readonly Dictionary<Action, string[]> UrlsByWaiter = new Dictionary<Action, string[]>();

        /// <summary>
        /// A URL that is already loaded or loading is not requested again; a failed one is retried.
        /// </summary>
        public static void Load(string url, TextureFeatures features, WrapModes wrapModes)
        {
            if (!string.IsNullOrEmpty(url) && !LoadingUrls.Contains(url) && GetLoaded(url) == null)
            {
                LoadTexture(url, features, wrapModes);
            }
        }

        /// <summary>
        /// Texts are not kept, so each call requests the URL again.
        /// </summary>
        public static async void Load(string url, Action<string> onSuccess, Action onFail)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                UnityWebRequestAsyncOperation asyncOperation = request.SendWebRequest();

                while (asyncOperation.isDone == false)
                {
                    await UniTask.Yield();
                }

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onSuccess(request.downloadHandler.text);
                }
                else
                {
                    onFail();
                }
            }
        }

        public static Texture2D GetLoaded(string url)
        {
            return url != null && TexturesByUrl.TryGetValue(url, out Texture2D texture) ? texture : null;
        }

        public static void RemoveLoaded(string url)
        {
            if (TexturesByUrl.Remove(url, out Texture2D texture) && texture != null)
            {
                Object.Destroy(texture);
            }
        }

        public static void StartWaiting(string url, Action onLoaded)
        {
            StartWaiting(new[] { url }, onLoaded);
        }

        /// <summary>
        /// Waiting again with the same callback replaces its URLs. Null or empty URLs count as
        /// finished, and when all URLs have already finished the callback is called at once.
        /// </summary>
        public static void StartWaiting(IEnumerable<string> urls, Action onLoaded)
        {
            string[] waitedUrls = urls.ToArray();
            UrlsByWaiter[onLoaded] = waitedUrls;

            if (waitedUrls.All(IsFinished))
            {
                onLoaded();
            }
        }

        public static void StopWaiting(Action onLoaded)
        {
            UrlsByWaiter.Remove(onLoaded);
        }

        private static async void LoadTexture(string url, TextureFeatures features, WrapModes wrapModes)
        {
            LoadingUrls.Add(url);

            Texture2D texture = await LoadingUtil.LoadTexture(url);

            if (texture != null)
            {
                Apply(texture, features, wrapModes);
            }

            LoadingUrls.Remove(url);
            TexturesByUrl[url] = texture;

            CallWaiters(url);
        }

        private static void Apply(Texture2D texture, TextureFeatures features, WrapModes wrapModes)
        {
            texture.wrapModeU = GetWrapMode(wrapModes, WrapModes.ClampU, WrapModes.MirrorU);
            texture.wrapModeV = GetWrapMode(wrapModes, WrapModes.ClampV, WrapModes.MirrorV);

            if (!features.HasFlag(TextureFeatures.Uncompressed))
            {
                texture.Compress(features.HasFlag(TextureFeatures.CompressedHq));
            }
        }

        private static TextureWrapMode GetWrapMode(WrapModes wrapModes, WrapModes clamp, WrapModes mirror)
        {
            if (wrapModes.HasFlag(clamp))
            {
                return TextureWrapMode.Clamp;
            }

            return wrapModes.HasFlag(mirror) ? TextureWrapMode.Mirror : TextureWrapMode.Repeat;
        }

        /// <summary>
        /// Callbacks may start or stop waiting, so a waiter is called only while it still waits for
        /// the same URLs.
        /// </summary>
        private static void CallWaiters(string url)
        {
            foreach (KeyValuePair<Action, string[]> pair in UrlsByWaiter.ToArray())
            {
                if (pair.Value.Contains(url) && pair.Value.All(IsFinished) &&
                    UrlsByWaiter.TryGetValue(pair.Key, out string[] urls) && urls == pair.Value)
                {
                    pair.Key();
                }
            }
        }

        private static bool IsFinished(string url)
        {
            return string.IsNullOrEmpty(url) || (!LoadingUrls.Contains(url) && TexturesByUrl.ContainsKey(url));
        }
    }
}
