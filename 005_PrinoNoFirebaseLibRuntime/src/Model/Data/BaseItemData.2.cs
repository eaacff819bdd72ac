using System.Collections.Generic;

namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    /// <summary>
    /// Children are created on first request and cached, so repeated calls return the same
    /// instance.
    /// </summary>
    public abstract class BaseItemData<TChild> : BaseItemData where TChild : BaseItemData,
                                                                             new()
    {
        /// <summary>
        /// Ids and names are cached apart: Child(7) and Child("7") give two objects sharing path
        /// ".../7".
        /// </summary>
        private readonly Dictionary<int, TChild> _childrenById = new Dictionary<int, TChild>();
        private readonly Dictionary<string, TChild> _childrenByName = new Dictionary<string, TChild>();

        public TChild Child(int id)
            => _childrenById.TryGetValue(id, out var child)
                   ? child
                   : AddChild(id);

        public TChild Child(string name) => _childrenByName.TryGetValue(name, out var child)
                                                ? child
                                                : AddChild(name);

        private TChild AddChild(int id) => AddChild(id.ToString(), id, _childrenById);
        private TChild AddChild(string name) => AddChild(name, name, _childrenByName);

        private TChild AddChild<TKey>(string name, TKey key,
                                      IDictionary<TKey, TChild> dictionary)
        {
            var child = new TChild();
            // Path is set once here, from the parent's path at creation time.
            InitPathFor(child, name, this);

            dictionary[key] = child;
            return child;
        }
    }
}
