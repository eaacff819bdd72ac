/*
 * Builds Photon custom-property keys for user data and fills the local player's starting
 * properties from the users model. Server data and session data get separate prefixes, so the same
 * data id can appear in both sets without clashing.
 */
using System;
using ExitGames.Client.Photon;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Core.Services.PhotonPun.Model.Utils
{
    public static class PropertiesUtil
    {
        private const string PrefixServerData = "sr";
        private const string PrefixSessionData = "ss";

        public static string GetServerPropertyName(int dataId)
        {
            // For example, data id 7 gives the key sr7, and the session variant gives ss7.
            return $"{PrefixServerData}{dataId}";
        }

        public static string GetSessionPropertyName(int dataId)
        {
            return $"{PrefixSessionData}{dataId}";
        }


        public static Hashtable InitPropertiesFromUsersModel()
        {
            // Capacity is the largest possible number of entries: one per server id plus one per
            // session id.
            Hashtable properties =
                new(DataIds.ServerUserIds.Length + DataIds.SessionUserIds.Length);
            AddProperties(DataIds.ServerUserIds, properties, GetServerPropertyName, UsersModel.GetOrNullServer);
            AddProperties(DataIds.SessionUserIds, properties, GetSessionPropertyName, UsersModel.GetOrNullSession);
            return properties;
        }

        private static void AddProperties(int[] dataIds, Hashtable hashtable, Converter<int, string> converter,
            Func<int, int, UserStoredData> funcData)
        {
            foreach (int dataId in dataIds)
            {
                UserStoredData userStoredData = funcData(UsersModel.CurrentUserId, dataId);
                // Data the current user does not have is left out rather than stored as a null
                // value.
                if (userStoredData == null) continue;
                string propertyName = converter(dataId);
                hashtable[propertyName] = SerializedData.Serialize(userStoredData);
            }
        }
    }
}
