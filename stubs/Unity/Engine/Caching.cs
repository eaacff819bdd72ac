// Stand-in for the Unity engine's download cache (UnityEngine.Caching): nothing is ever cached here.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool ClearCache() { return true; }
    }
}
