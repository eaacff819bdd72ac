/*
 * Collection node whose children are document nodes, so paths alternate between the two kinds.
 */
namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    public class CollectionRefData : BaseItemData<DocumentRefData> { }
}
