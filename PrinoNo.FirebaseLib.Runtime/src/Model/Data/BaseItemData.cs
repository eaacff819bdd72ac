/*
 * Builds a tree of nodes named by slash-joined paths. Each node creates a typed child the first
 * time it is asked for one, either by integer or by name, and returns that same child on later
 * calls. Each child's path joins its parent's path and its own name.
 */
using System.Collections.Generic;

namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    public abstract class BaseItemData
    {
        /// <summary>
        /// Stays empty on a root node; only InitPathFor sets it.
        /// </summary>
        public string Path { get; private set; } = string.Empty;

        private const string FormatPath = "{0}/{1}";

        protected static void InitPathFor(BaseItemData child,
                                          string name,
                                          BaseItemData parent)
        {
            var parentPath = parent.Path;
            // Example: parent path "users" and name "42" give "users/42", while an empty root path
            // gives just "42", with no leading slash.
            var path = parentPath.Length > 0
                           ? string.Format(FormatPath, parentPath, name)
                           : name;
            child.Path = path;
        }
    }

    public abstract class BaseItemData<TChild> : BaseItemData where TChild : BaseItemData,
                                                                             new()
    {
        /// <summary>
        /// Kept apart from the name cache, so Child(5) and Child("5") return two different objects
        /// with the same path.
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
            InitPathFor(child, name, this);

            dictionary[key] = child;
            return child;
        }
    }
}
