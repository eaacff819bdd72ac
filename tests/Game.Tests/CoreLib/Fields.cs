/*
 * Writes a named instance field, public or not, by reflection, searching the target's type and
 * then each base type. An int given for an enum field is converted to that enum, and an unknown
 * name throws MissingFieldException.
 */
using System;
using System.Reflection;

namespace Game.Tests.CoreLib
{
    /// <summary>
    /// Sets serialized fields as a scene file would.
    /// </summary>
    internal static class Fields
    {
        public static T Set<T>(this T target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null) continue;
                field.SetValue(target, field.FieldType.IsEnum && value is int ? Enum.ToObject(field.FieldType, value) : value);
                return target;
            }

            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
