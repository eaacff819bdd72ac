// Stand-in for the Unity engine's web requests (UnityEngine.Networking): there is no network here, so every request
// completes at once with a connection error.
using System;

namespace UnityEngine.Networking
{
    // Nothing is ever received, so the text is empty.
    public class DownloadHandler
    {
        public string text => string.Empty;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www) { return null; }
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

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            result = Result.ConnectionError;
            error = "Cannot connect to destination host";
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() }; }
    }
}
