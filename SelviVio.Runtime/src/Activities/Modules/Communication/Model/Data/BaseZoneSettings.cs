/*
 * Firestore-mapped settings base for zone activities, adding a zone options block, created
 * non-null, to the common communication settings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    [FirestoreData]
    public abstract class BaseZoneSettings : BaseCommunicationSettings
    {
        /// <summary>
        ///     Данные о режиме комнат.
        /// </summary>
        [FirestoreProperty]
        public ZoneOptionsData Zone { get; set; } = new ZoneOptionsData();
    }
}
