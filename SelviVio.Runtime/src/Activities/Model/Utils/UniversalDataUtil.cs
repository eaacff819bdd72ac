/*
 * Reads a run start id from the Long field, and a round from the Short0 field, of
 * UniversalSerializedData.
 */
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Runtime.Activities.Model.Utils
{
    public static class UniversalDataUtil
    {
        public static long GetActivityStartId(UniversalSerializedData data) => data.Long;

        public static short GetActivityRound(UniversalSerializedData data) => data.Short0;
    }
}
