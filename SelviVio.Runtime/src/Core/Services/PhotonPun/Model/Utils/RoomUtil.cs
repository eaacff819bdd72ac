/*
 * Converts between numeric room ids and Photon room names, which are the id written in decimal
 * text.
 */
namespace SelviVio.Runtime.Core.Services.PhotonPun.Model.Utils
{
    public static class RoomUtil
    {
        public static string GetRoomName(int roomId)
        {
            return roomId.ToString();
        }

        public static int GetRoomId(string roomName)
        {
            return int.Parse(roomName);
        }
    }
}
