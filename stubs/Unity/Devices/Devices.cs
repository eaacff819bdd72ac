// Stand-in for the Unity engine's microphone and web camera access (UnityEngine): a machine without either device.
namespace UnityEngine
{
    public static class Microphone
    {
        public static string[] devices => new string[0];
    }

    public struct WebCamDevice
    {
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];
    }
}
