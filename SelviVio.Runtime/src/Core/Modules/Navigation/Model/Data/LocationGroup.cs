/*
 * Serializable location groups. A location matches a group if its id is listed or falls inside any
 * of the group's inclusive ranges.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.Data
{
    [Serializable]
    public class LocationRange
    {
        [LocationEnum]
        public int _start;
        [LocationEnum]
        public int _end;

        public bool Contains(int locationId)
        {
            // Both ends are inclusive: start 3 and end 5 match 3, 4 and 5. If start is greater
            // than end, nothing matches.
            return locationId >= _start && locationId <= _end;
        }
    }

    [Serializable]
    public class LocationsGroup
    {
        [LocationEnum, SerializeField]
        private List<int> _locations = new List<int>();
        [SerializeField]
        private List<LocationRange> _ranges = new List<LocationRange>();

        public bool Contains(int locationId)
        {
            // The explicit list is checked first, and the ranges only when the id is not listed.
            // An empty group matches nothing.
            return _locations.Contains(locationId) || _ranges.Exists(r => r.Contains(locationId));
        }
    }
}
