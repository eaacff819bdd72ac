/*
 * Implementers take badge data from a UserStoredData instance passed in.
 */
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces {

    public interface IVolatileNeedSetBadge {
        void SetBadgeData(UserStoredData data);
    }
}
