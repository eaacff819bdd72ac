/*
 * Per-user call message for Firestore that extends WithBadgePrivateData. It carries the call's
 * CallData and an action stored as a raw byte, which the CallAction property exposes as an enum.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations;
using SelviVio.Runtime.Core.Models.Users.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data
{
    /// <summary>
    ///     Личные данные о звонке.
    /// </summary>
    [FirestoreData]
    public class CallPrivateData : WithBadgePrivateData
    {
        /// <summary>
        ///     Данные звонка.
        /// </summary>
        [FirestoreProperty]
        public CallData CallData { get; set; } = new CallData();

        /// <summary>
        ///     Действие.
        /// </summary>
        [FirestoreProperty]
        public byte CallActionValue { get; set; }

        /// <summary>
        ///     Действие.
        /// </summary>
        public CallAction CallAction
        {
            // The cast does no validation: a stored byte with no matching member yields an unnamed
            // CallAction value.
            get => ( CallAction )CallActionValue;
            // Stored as a byte, so CallAction values must lie in 0–255 to round-trip.
            set => CallActionValue = ( byte )value;
        }
    }
}
