/*
 * Describes a block of rooms and a holder that registers it with the navigation module while
 * enabled and unregisters it when disabled. The data covers a parent transform, a sort order, the
 * first room id, area and room counts per axis, a Y offset and a size. Comparison orders blocks by
 * ascending _order.
 */
using System;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders
{
    [Serializable]
    
    public class RoomsData
    {
        public static readonly Comparison<RoomsData> Comparison =
            (lhs, rhs) => lhs._order.CompareTo(rhs._order);

        [AutoSet]
        public Transform _transformRooms;

        [Range255Attribute]
        public byte _order = 255;

        [RoomEnum]
        public int _startRoomId = 1;

        public Vector3Int _numAreas = new Vector3Int(10, 1, 4);

        public Vector3Int _numRooms = Vector3Int.one;

        public float _offsetY = -1f;
        public Vector3 _size = new Vector3(150f, 5f, 60f);
    }

    public class RoomsHolder : DataHolder<RoomsData>, IWithEnumAttributes
    {
        private void OnEnable()
        {
            NavigationModule.RegisterRoomAreas(_data);
        }

        private void OnDisable()
        {
            NavigationModule.UnregisterRoomAreas(_data);
        }
    }
}
