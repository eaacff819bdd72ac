/*
 * Document node whose children are collection nodes, continuing the alternating tree.
 */
namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    public class DocumentRefData : BaseItemData<CollectionRefData> { }
}
