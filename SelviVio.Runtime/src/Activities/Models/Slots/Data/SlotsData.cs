/*
 * Serializable pairing of one slots id with the prefabs that SlotsModel.AddItems and RemoveItems
 * register or unregister under it.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Models.Slots.EnumAttributes;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Models.Slots.Data
{
    [Serializable]
    public class SlotsData
    {
        [ActivitiesSlotsEnum]
        [SerializeField]
        public int _slotsId;

        [SerializeField]
        public List<GameObject> _prefabs;
    }
}
