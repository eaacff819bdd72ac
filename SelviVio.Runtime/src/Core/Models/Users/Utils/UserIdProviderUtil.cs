/*
 * Resolves a user id from a UserIdProviderData setting. The result is either the current user, a
 * fixed special id, or the id from an IUserIdProvider found among the GameObject's parents,
 * inactive ones included. Unknown modes return 0.
 */
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Core.Models.Users.Utils
{
    public static class UserIdProviderUtil
    {
        public static int Provide(UserIdProviderData data, GameObject go)
        {
            return data._mode switch
            {
                UserIdProviderData.Mode.UseCurrentUserId => UsersModel.CurrentUserId,
                UserIdProviderData.Mode.UseProviderInParent => GetOrInit(data, go).UserId,
                UserIdProviderData.Mode.UseSpecialUserId => data.SpecialUserId,
                _ => 0,
            };
        }

        /// <summary>
        /// The parent lookup runs only while Provider is null. Once found, the provider is cached
        /// on data and reused even if a different GameObject is passed later.
        /// </summary>
        private static IUserIdProvider GetOrInit(UserIdProviderData data, GameObject go)
        {
            var target = data;
            if (target.Provider == null)
                target.Provider = go.GetComponentInParent<IUserIdProvider>(true);
            return data.Provider;
        }
    }
}
