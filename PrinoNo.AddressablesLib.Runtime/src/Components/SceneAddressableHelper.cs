/*
 * On Start, begins an asynchronous Addressables scene load using the serialized reference's
 * runtime key and the chosen LoadSceneMode, single or additive.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace PrinoNo.AddressablesLib.Runtime.Components
{
    public class SceneAddressableHelper : MonoBehaviour
    {
        [SerializeField] private AssetReference _sceneReference;
        [SerializeField] private LoadSceneMode _loadSceneMode;

        private void Start()
        {
            Addressables.LoadSceneAsync(_sceneReference.RuntimeKey, _loadSceneMode);
        }
    }
}
