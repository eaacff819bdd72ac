/*
 * Implementers append to a list the caller supplies instead of returning one, so one list can
 * gather entries from many objects.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Interfaces {

    public interface IVolatileWithUserStored {
        void AddUserStoredTo(List<UserStoredData> userStored);
    }
}
