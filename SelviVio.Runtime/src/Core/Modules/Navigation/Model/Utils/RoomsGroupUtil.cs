/*
 * Tests whether a room id belongs to a group, first by its explicit room list and then by its
 * ranges, with both ends inclusive, so a range of 5 to 8 matches both 5 and 8.
 */
using SelviVio.Runtime.Core.Modules.Navigation.Model.Data;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.Utils
{
    public static class RoomsGroupUtil
    {
        public static bool Contains(RoomsGroup group, int roomId)
        {
            if (group._rooms.Contains(roomId))
            {
                return true;
            }

            foreach (RoomRange roomRange in group._roomRanges)
            {
                if (roomId >= roomRange._start && roomId <= roomRange._end)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
