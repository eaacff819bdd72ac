// Stand-in for the Unity engine's web requests (UnityEngine.Networking): a request is answered at once from what
// this machine holds, as the engine answers it: a local file (a path or a file:// URL) and a download address that
// the Storage stand-in handed out; anything else fails with a connection error, as offline.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? string.Empty : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        internal Texture2D texture;

        public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public string url { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() }; }

        /// <summary>
        /// Unity runs a request over later frames, but here Answer fills in result, error and the
        /// downloaded data before this returns. The returned operation is already complete.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Answer();
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }

        private void Answer()
        {
            if (!Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out Uri uri) && File.Exists(url)) uri = new Uri(Path.GetFullPath(url));
            if (uri == null || !(uri.IsFile || uri.Host == Firebase.Storage.FirebaseStorage.DownloadHost))
            {
                Fail(Result.ConnectionError, "Cannot connect to destination host");
                return;
            }
            byte[] bytes = uri.IsFile ? (File.Exists(uri.LocalPath) ? File.ReadAllBytes(uri.LocalPath) : null) : Firebase.Storage.FirebaseStorage.Download(uri);
            if (bytes == null)
            {
                if (uri.IsFile) Fail(Result.ConnectionError, "Cannot connect to destination host");
                else Fail(Result.ProtocolError, "HTTP/1.1 404 Not Found");
                return;
            }
            if (downloadHandler == null) { result = Result.Success; return; }
            downloadHandler.data = bytes;
            if (downloadHandler is DownloadHandlerTexture handler)
            {
                handler.texture = new Texture2D(2, 2);
                if (!handler.texture.LoadImage(bytes))
                {
                    handler.texture = null;
                    Fail(Result.DataProcessingError, "Failed to decode texture");
                    return;
                }
            }
            result = Result.Success;
        }

        private void Fail(Result failure, string message)
        {
            result = failure;
            error = message;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() }; }
    }
}
