using Firebase.Firestore;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data
{
    /// <summary>
    ///     Данные для временной активности, связанной со звонками.
    /// </summary>
    [FirestoreData]
    public class CallActivityData : VolatileActivityData
    {
        /// <summary>
        ///     Данные о конкретном звонке.
        /// </summary>
        [FirestoreProperty]
        public CallData CallData { get; set; } = new CallData();

        /// <summary>
        ///     Действие администратора.
        /// </summary>
        [FirestoreProperty]
        public byte CallAdminActionValue { get; set; }

        /// <summary>
        ///     Действие администратора.
        /// </summary>
        public CallAdminAction CallAdminAction
        {
            // Stored as a byte for Firestore. Enum values outside 0..255 would be cut on write.
            get => ( CallAdminAction )CallAdminActionValue;
            set => CallAdminActionValue = ( byte )value;
        }
    }
}
