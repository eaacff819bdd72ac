using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class AttributesUtil
    {
        public static List<(FieldInfo fieldInfo, object instance, bool isList)> GetAllWith<T>(object root, BindingFlags flags) where T : Attribute
        {
            var result = new List<(FieldInfo fieldInfo, object instance, bool isList)>();
            GetAllWith<T>(root, flags, result);
            return result;
        }
        
        public static bool IsSerializable(Type type)
        {
            return (type.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static void GetAllWith<T>(object root, BindingFlags flags, List<(FieldInfo fieldInfo, object instance, bool isList)> result) where T : Attribute
        {
            var type = root.GetType();
            while (type != null)
            {
                var fieldsInfo = type.GetFields(flags);
                foreach (var fieldInfo in fieldsInfo)
                {
                    var value = fieldInfo.GetValue(root);
                    var isList = value is IList;
                    if (fieldInfo.GetCustomAttributes<T>().Any())
                        result.Add((fieldInfo, root, isList));

                    if (value == null || fieldInfo.FieldType.IsPrimitive)
                        continue;
                    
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
