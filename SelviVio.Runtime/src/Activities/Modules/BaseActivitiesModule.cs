/*
 * Registers this module's serialized slot entries with SlotsModel while the component is enabled
 * and removes the same list when it is disabled, so the shared model holds these slots only while
 * the component is enabled.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Models.Slots;
using SelviVio.Runtime.Activities.Models.Slots.Data;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;


namespace SelviVio.Runtime.Activities.Modules
{
    public abstract class BaseActivitiesModule<T> : BaseMonoModule<T>, IWithEnumAttributes where T : BaseActivitiesModule<T>
    {
        [FormerlySerializedAs("_gamificationItems")]
        [SerializeField] private List<SlotsData> _slotsItems;
        
        protected virtual void OnEnable()
        {
            SlotsModel.AddItems(_slotsItems);
        }
        
        protected virtual void OnDisable()
        {
            SlotsModel.RemoveItems(_slotsItems);
        }
    }
}
