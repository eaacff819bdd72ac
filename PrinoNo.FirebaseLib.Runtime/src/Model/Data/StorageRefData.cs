/*
 * Storage node whose children are storage nodes, so paths can nest to any depth.
 */
namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    public class StorageRefData : BaseItemData<StorageRefData> { }
}
