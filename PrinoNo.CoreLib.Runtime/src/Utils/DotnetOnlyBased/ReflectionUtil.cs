/*
 * Lists every type in the loaded assemblies that can be assigned to the given type, leaving out
 * that type itself. The query is lazy, so each enumeration scans the assemblies again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class ReflectionUtil
    {
        public static IEnumerable<Type> GetAssignableTo<T>()
        {
            return GetAssignableTo(typeof(T));
        }
        
        public static IEnumerable<Type> GetAssignableTo(Type type)
        {
            return AppDomain.CurrentDomain
                .GetAssemblies()
                .SelectMany(x => 
                    x.GetTypes()
                        .Where(t => t != type && type.IsAssignableFrom(t)));
        }
    }
}
