/*
 * Describes one map location and a holder component that registers it with the navigation module
 * while enabled. The data covers the id, a tracking flag, a sort order, a map label id, an
 * optional position override, a zone and visibility. Comparison sorts locations by ascending
 * order. On enable the zone is marked for recomputation before the location is registered, and on
 * disable the data is unregistered.
 */
using System;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders
{
    [Serializable]
    public class LocationData
    {
        /// <summary>
        /// Lower _order sorts first, and equal orders compare as equal. The default of 255 places
        /// entries without a set order last.
        /// </summary>
        public static readonly Comparison<LocationData> Comparison =
            (lhs, rhs) => lhs._order.CompareTo(rhs._order);

        [LocationEnum]
        public int _locationId = 1;

        public bool _isTracked;

        [Range255Attribute]
        public int _order = 255;

        public string _nameOnMapLocalizationId;

        public bool _overrideOnMapPosition;

        public Vector2 _overridenPosition;

        public ZoneData _zone = new ZoneData();
        public bool _isVisibleOnMap = true;
    }
    
    public class LocationHolder : DataHolder<LocationData>, IWithEnumAttributes
    {
        private void OnEnable()
        {
            // Marks the zone values for recomputation each time the holder is enabled, before the
            // location is registered.
            ZoneUtil.MarkAsNeedUpdateValues(_data._zone);
            NavigationModule.RegisterLocation(_data);
        }

        private void OnDisable()
        {
            NavigationModule.UnregisterLocation(_data);
        }
    }
}
