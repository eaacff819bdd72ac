/*
 * Downloads a texture with UnityWebRequest inside a UniTask. The request is polled once per frame
 * until it finishes.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
	public static class LoadingUtil
	{
		public static async UniTask<Texture2D> LoadTexture(string url)
		{
			// A null or empty URL returns null without sending a request. A failed request also
			// returns null.
			if (url?.Length > 0)
			{
				using (UnityWebRequest result = await RequestTexture(url))
				{
					if (result.result == UnityWebRequest.Result.Success)
					{
						return DownloadHandlerTexture.GetContent(result);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The returned request is not disposed here. The caller owns it, as LoadTexture does
		/// through its using block.
		/// </summary>
		public static async UniTask<UnityWebRequest> RequestTexture(string url)
		{
			UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
			UnityWebRequestAsyncOperation asyncOperation = request.SendWebRequest();

			while (asyncOperation.isDone == false)
			{
				await UniTask.Yield();
			}

			return request;
		}
	}
}
