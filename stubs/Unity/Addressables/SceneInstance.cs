// Stand-in for Addressables' scene load result (UnityEngine.ResourceManagement.ResourceProviders): what a completed LoadSceneAsync handle holds.
namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
    }
}
