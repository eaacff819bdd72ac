/*
 * Serializable room group data made of listed room ids and start/end ranges. The membership test
 * is done by RoomsGroupUtil, not by these classes.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.Data
{
    [Serializable]
    public class RoomRange
    {
        [RoomEnum]
        public int _start;
        [RoomEnum]
        public int _end;
    }

    [Serializable]
    public class RoomsGroup
    {
        [RoomEnum]
        public List<int> _rooms = new List<int>();
        public List<RoomRange> _roomRanges = new List<RoomRange>();
    }
}
