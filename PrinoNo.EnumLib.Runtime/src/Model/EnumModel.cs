/*
 * Gives each enum attribute type its list of names by id, cached per type. GetEnumName and
 * GetEnumCount both go through GetEnumNames. GetEnumNames looks up the scene's container for the
 * type and merges its names with the attribute's persistent names through Combine. It then stores
 * the container and the resulting list in the nested generic class, which holds one separate copy
 * for each attribute type.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace PrinoNo.EnumLib.Runtime.Model
{
    /// <summary>
    /// Names by id for each enum attribute type: its persistent names combined with the names of
    /// the container found in the scene.
    /// </summary>
    public static class EnumModel
    {
        /// <summary>
        /// An id outside the list's range throws from the list indexer rather than returning a
        /// default name.
        /// </summary>
        public static string GetEnumName<T>(int id) where T : BaseEnumAttribute, new() => GetEnumNames<T>()[id];

        public static int GetEnumCount<T>() where T : BaseEnumAttribute, new() => GetEnumNames<T>().Count;

        /// <summary>
        /// Built again only when the container is missing or was destroyed.
        /// </summary>
        public static IReadOnlyList<string> GetEnumNames<T>() where T : BaseEnumAttribute, new()
        {
            // Unity's overloaded equality makes a destroyed container compare equal to null, which
            // forces a rebuild. When no container exists, Container stays null, so the list is
            // rebuilt on every call.
            if (EnumData<T>.Names == null || EnumData<T>.Container == null)
            {
                var container = UnityEngine.Object.FindObjectOfType<BaseEnumContainer<T>>();
                EnumData<T>.Container = container;
                EnumData<T>.Names = Combine(EnumData<T>.Attribute, container != null ? container.Names : null);
            }

            return EnumData<T>.Names;
        }

        private static List<string> Combine(BaseEnumAttribute attribute, IEnumerable<string> containerNames)
        {
            var persistent = attribute.Persistent;
            var names = new List<string>();

            if (attribute.CanSlidePersistent)
            {
                names.AddRange(persistent);
                if (containerNames != null)
                    names.AddRange(containerNames);
                return names;
            }

            if (containerNames != null)
                names.AddRange(containerNames);
            // Without sliding, persistent ["A","B"] over container ["x","y","z"] gives
            // ["A","B","z"], and over container ["x"] gives ["A","B"].
            for (var i = 0; i < persistent.Count; i++)
            {
                if (i < names.Count)
                    names[i] = persistent[i];
                else
                    names.Add(persistent[i]);
            }

            return names;
        }

        private static class EnumData<T> where T : BaseEnumAttribute, new()
        {
            public static readonly T Attribute = new T();
            public static BaseEnumContainer<T> Container;
            public static List<string> Names;
        }
    }
}
