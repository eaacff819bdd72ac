using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Data
{
    /// <summary>
    ///     Данные о звонке.
    /// </summary>
    [FirestoreData]
    public class CallData : SerializedData
    {
        /// <summary>
        ///     Id автора.
        /// </summary>
        [FirestoreProperty]
        public int IdCreator { get; set; }

        /// <summary>
        ///     Режим звонка.
        /// </summary>
        [FirestoreProperty]
        public byte ModeValue { get; set; }

        /// <summary>
        ///     Время создания (<see cref="System.DateTime" />.<see cref="System.DateTime.Ticks" />).
        /// </summary>
        [FirestoreProperty]
        public long CreationTicks { get; set; }

        /// <summary>
        ///     Режим звонка.
        /// </summary>
        public CommunicationMode Mode
        {
            // Firestore keeps the raw byte. A value with no enum member reads back as an unnamed
            // CommunicationMode.
            get => ( CommunicationMode )ModeValue;
            set => ModeValue = ( byte )value;
        }
    }
}
