/*
 * Loads an addressable sprite into an Image only while the component is enabled, and releases it
 * on disable. The image is made transparent while loading, and its original color, saved in Awake,
 * comes back when the sprite arrives.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Components.Helpers
{
    public class SpriteAddressableHelper : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private AssetReference _assetReference;
        private bool _isLoaded;
        private Color _startColor;


        private void Awake()
        {
            _startColor = _image.color;
        }

        private void OnEnable()
        {
            if (!_isLoaded)
            {
                _image.color = Color.clear;
                _assetReference.LoadAssetAsync<Sprite>().Completed += LoadCompleteHandler;
            }
        }

        private void OnDisable()
        {
            if (_isLoaded)
            {
                _isLoaded = false;
                _image.sprite = null!;
                _assetReference.ReleaseAsset();
                Resources.UnloadUnusedAssets();
            }
        }

        private void LoadCompleteHandler(AsyncOperationHandle<Sprite> handler)
        {
            // If the component was disabled before the load finished, OnDisable saw _isLoaded as
            // false and released nothing, so the result is released here instead.
            if (enabled)
            {
                _isLoaded = true;
                _image.sprite = handler.Result;
                _image.color = _startColor;
            }
            else
            {
                _assetReference.ReleaseAsset();
            }
        }
    }
}
