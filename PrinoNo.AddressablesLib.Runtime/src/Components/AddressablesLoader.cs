/*
 * Ties an AddressablesLoaderData to this component's enable cycle. Enabling it loads the data
 * through AddressablesLoaderModel when the data is marked released. Disabling it releases the data
 * and reapplies it when release-on-disable is set and the data is not already released.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Data;

namespace PrinoNo.AddressablesLib.Runtime.Components
{
    public class AddressablesLoader : MonoBehaviour
    {
        [SerializeField] private AddressablesLoaderData _data = new AddressablesLoaderData();

        public AddressablesLoaderData Data => _data;

        private void OnEnable()
        {
            if (_data._isReleased)
            {
                AddressablesLoaderModel.Load(_data, ApplyToComponents);
            }
        }

        private void OnDisable()
        {
            if (_data._toReleaseOnDisable && !_data._isReleased)
            {
                AddressablesLoaderModel.Release(_data);
                // Applied right after Release, whereas after a load the model applies it through
                // the callback.
                ApplyToComponents();
            }
        }

        private void ApplyToComponents()
        {
            AddressablesLoaderModel.ApplyToComponents(_data);
        }
    }
}
