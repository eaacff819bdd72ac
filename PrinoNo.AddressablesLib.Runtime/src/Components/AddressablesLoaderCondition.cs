/*
 * A condition that holds while AddressablesLoaderModel.IsLoading equals the serialized _isLoading.
 * It is re-evaluated each time the model raises OnLoadingStateChanged.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace PrinoNo.AddressablesLib.Runtime.Components
{
    public class AddressablesLoaderCondition : BaseCondition
    {
        [SerializeField] private bool _isLoading;

        protected override void AddHandlersImpl()
        {
            // Subscribes the same method group that RemoveHandlersImpl unsubscribes, so the two
            // calls stay paired.
            AddressablesLoaderModel.OnLoadingStateChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            AddressablesLoaderModel.OnLoadingStateChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            return AddressablesLoaderModel.IsLoading == _isLoading;
        }
    }
}
