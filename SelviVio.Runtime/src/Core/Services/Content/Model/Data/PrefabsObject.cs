/*
 * When loaded as a content step, instantiates each listed object once, in array order, and keeps
 * no reference to the instances.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using PrinoNo.AddressablesLib.Runtime.Model.Data;

namespace SelviVio.Runtime.Core.Services.Content.Model.Data
{
    [CreateAssetMenu(fileName = "_Prefabs.asset", menuName = "selviVio/PrefabsObject")]
    public class PrefabsObject : BaseContentObject
    {
        [SerializeField] private Object[] _prefabs = Array.Empty<Object>();

        public override void HandleLoaded()
        {
            foreach (var prefab in _prefabs)
            {
                Object.Instantiate(prefab);
            }
        }
    }
}
