// Stand-in for the Unity engine's microphone and web camera access (UnityEngine): a machine without either device.
namespace UnityEngine
{
    public static class Microphone
    {
        public static string[] devices => new string[0];
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];

        // No camera sends frames, so the texture keeps the small placeholder size it has before the first frame.
        public WebCamTexture(string deviceName)
        {
            this.deviceName = deviceName;
            SetSize(16, 16);
        }

        public string deviceName { get; }

        public void Play() { }
        public void Stop() { }
    }
}
