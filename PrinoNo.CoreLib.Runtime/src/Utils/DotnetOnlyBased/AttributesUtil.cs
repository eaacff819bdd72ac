/*
 * Walks an object graph by reflection and collects each field carrying attribute T, along with the
 * object that holds it and whether the field's current value is an IList. The public GetAllWith
 * sets up a fresh per-thread visited set around the private recursive walk. It restores the
 * previous set afterwards, so re-entrant calls on one thread keep separate bookkeeping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class AttributesUtil
    {
        /// <summary>
        /// Identity set of objects already walked; the private GetAllWith needs it set first, which
        /// only the public overload does.
        /// </summary>
        [ThreadStatic] private static HashSet<object> _visited;

        /// <summary>
        /// Compares by identity and hashes with the runtime hash, so an overridden Equals or
        /// GetHashCode cannot merge distinct objects.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
        public static List<(FieldInfo fieldInfo, object instance, bool isList)> GetAllWith<T>(object root, BindingFlags flags) where T : Attribute
        {
            var result = new List<(FieldInfo fieldInfo, object instance, bool isList)>();
            var previous = _visited;
            _visited = new HashSet<object>(new ReferenceComparer());
            try
            {
                GetAllWith<T>(root, flags, result);
            }
            finally
            {
                _visited = previous;
            }
            return result;
        }
        
        public static bool IsSerializable(Type type)
        {
            return (type.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static void GetAllWith<T>(object root, BindingFlags flags, List<(FieldInfo fieldInfo, object instance, bool isList)> result) where T : Attribute
        {
            // A repeated object ends the branch, which stops cycles; a null root throws at
            // GetType.
            if (!_visited.Add(root))
                return;
            var type = root.GetType();
            while (type != null)
            {
                // DeclaredOnly plus the base-type loop also reaches private fields declared in
                // base classes.
                var fieldsInfo = type.GetFields(flags | BindingFlags.DeclaredOnly);
                foreach (var fieldInfo in fieldsInfo)
                {
                    var value = fieldInfo.GetValue(root);
                    var isList = value is IList;
                    if (fieldInfo.GetCustomAttributes<T>().Any())
                        result.Add((fieldInfo, root, isList));

                    if (value == null || fieldInfo.FieldType.IsPrimitive)
                        continue;
                    
                    // List items are checked by their runtime type, while other values are checked
                    // by the field's declared type.
                    if (isList)
                    {
                        foreach (var item in (IList)value)
                        {
                            if (item == null || !IsSerializable(item.GetType()))
                                continue;

                            GetAllWith<T>(item, flags, result);
                        }
                    }
                    else if (IsSerializable(fieldInfo.FieldType))
                    {
                        GetAllWith<T>(value, flags, result);
                    }
                }
                
                type = type.BaseType;
            }
        }
    }
}
