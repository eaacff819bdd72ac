/*
 * Holds an avatar's predefined and wardrobe data as two raw byte blobs kept in local storage, each
 * under a short Firestore field name. The public Generation constant is part of the type.
 */
#region Using Directives

using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Runtime.Core.Models.Local.Data
{
  [FirestoreData]
  public class AvatarLocalData : LocalSerializedData
  {
    public const int Generation = 1;

    /// <summary>
    /// Starts as the shared SerializedData.DummyByteArray rather than null, so a fresh instance
    /// always has an array to serialize.
    /// </summary>
    [FirestoreProperty("AA")]
    public byte[] BytesPredefined { get; set; } = SerializedData.DummyByteArray;

    [FirestoreProperty("AB")]
    public byte[] BytesWardrobe { get; set; } = SerializedData.DummyByteArray;
  }
}
