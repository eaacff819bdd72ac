/*
 * Maps the shared list of active special-object server ids for Firestore; the constructor sets
 * DataId to the constant 4, which is the record's id.
 */
using System;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;
namespace SelviVio.Runtime.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class SpecialObjectsData : ServerSharedData
    {
        [FirestoreProperty]
        public int[] ActiveIds { get; set; } = Array.Empty<int>();
        public SpecialObjectsData()
        {
            DataId = Id;
        }
        public const int Id = 4;
    }
}
