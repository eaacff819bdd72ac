/*
 * Holds badge content as one byte blob plus a string array, both kept in local storage under short
 * Firestore field names.
 */
#region Using Directives

using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Runtime.Core.Models.Local.Data
{
  [FirestoreData]
  public class BadgeComplexData : LocalSerializedData
  {
    [FirestoreProperty("AA")]
    public byte[] ByteArray { get; set; } = SerializedData.DummyByteArray;

    /// <summary>
    /// Starts as an empty array rather than null, so readers can iterate it without a null check.
    /// </summary>
    [FirestoreProperty("AB")]
    public string[] StringArray { get; set; } = System.Array.Empty<string>();
  }
}
