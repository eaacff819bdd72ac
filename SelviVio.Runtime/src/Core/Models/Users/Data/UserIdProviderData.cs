/*
 * Serialized setting that chooses how UserIdProviderUtil resolves a user id. Only _mode is
 * serialized; Provider is a cached lookup and SpecialUserId has to be assigned at runtime.
 */
using System;
using SelviVio.Runtime.Core.Models.Users.Interfaces;

namespace SelviVio.Runtime.Core.Models.Users.Data
{
    [Serializable]
    public class UserIdProviderData
    {
        public enum Mode
        {
            UseCurrentUserId,
            UseProviderInParent,
            UseSpecialUserId,
        }

        public Mode _mode;
        [NonSerialized]
        public IUserIdProvider Provider;
        [NonSerialized]
        public int SpecialUserId;
    }
}
