// Stand-in for Addressables' scene load result (UnityEngine.ResourceManagement.ResourceProviders): what a completed LoadSceneAsync handle holds.
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneInstance(Scene scene)
        {
            Scene = scene;
        }

        public Scene Scene { get; }
    }
}
