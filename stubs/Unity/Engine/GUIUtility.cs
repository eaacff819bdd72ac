// Stand-in for the Unity engine's GUIUtility (UnityEngine): the system clipboard, held in memory (this machine has none to share).
namespace UnityEngine
{
    public static class GUIUtility
    {
        static string copyBuffer = string.Empty;

        public static string systemCopyBuffer { get => copyBuffer; set => copyBuffer = value ?? string.Empty; }
    }
}
