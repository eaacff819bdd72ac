/*
 * Converts SerializedData objects into nested object arrays, or into bytes through Photon's
 * Protocol16, and back again. It finds its fields by reflecting over public properties marked
 * FirestoreProperty. The static constructor gives each concrete subclass in this assembly an
 * integer id, which is its position in ordinal name order. It also caches that subclass's marked
 * properties, sorted by Firestore field name or property name. Each value goes into the slot
 * matching its property's sorted position, so adding, renaming or removing a subclass or property
 * shifts the ids and slots of earlier data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Firebase.Firestore;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data
{
    [FirestoreData]
    public abstract class SerializedData
    {
        /// <summary>
        /// A single shared instance backs every default that uses it, so writing into it changes
        /// all of them.
        /// </summary>
        public static readonly byte[] DummyByteArray = {byte.MaxValue};

        private static readonly Type SerializedBaseType;
        private static readonly Type ListInterfaceType;
        private static readonly Type SerializedPropertyAttributeType;
        /// <summary>
        /// Used only by SerializeBytes and DeserializeBytes. The object-array forms never go
        /// through it.
        /// </summary>
        private static readonly Protocol16 Protocol;
        /// <summary>
        /// Filled once by InitSerializedTypes and only read afterwards. Id i maps to the i-th
        /// concrete subclass, and that subclass maps back to i.
        /// </summary>
        private static readonly Dictionary<int, Type> TypeByTypeId;
        private static readonly Dictionary<Type, int> TypeIdByType;
        private static readonly Dictionary<Type, SerializedTypeContainer> SerializedTypeContainerByType;

        static SerializedData()
        {
            SerializedBaseType = typeof(SerializedData);
            ListInterfaceType = typeof(IList);
            SerializedPropertyAttributeType = typeof(FirestorePropertyAttribute);
            Protocol = new Protocol16();
            TypeByTypeId = new Dictionary<int, Type>();
            TypeIdByType = new Dictionary<Type, int>();
            SerializedTypeContainerByType = new Dictionary<Type, SerializedTypeContainer>();

            // Runs last because it writes into the maps created above.
            InitSerializedTypes();
        }

        /// <summary>
        /// Puts the id of the runtime type, not of T, in front of the property array, so
        /// Deserialize(object) can rebuild the concrete subclass.
        /// </summary>
        public static object[] Serialize<T>(T data) where T : SerializedData
        {
            return new object[]
            {
                GetTypeId(data.GetType()),
                data.Serialize()
            };
        }

        public static SerializedData Deserialize(object obj)
        {
            // Only the exact shape {int id, object[] values} is accepted, and any other input or
            // an unmapped id returns null. The type is built with its parameterless constructor,
            // so its property initialisers run before the values are applied.
            if (obj is object[] dataGroup && dataGroup.Length == 2 && dataGroup[0] is int typeId &&
                dataGroup[1] is object[] bytes)
            {
                Type type = GetType(typeId);
                SerializedData data = type != null ? Activator.CreateInstance(type) as SerializedData : null;
                data?.Deserialize(bytes);

                return data;
            }

            return null;
        }

        /// <summary>
        /// The bytes hold only the property array and no type id, so the reader must call
        /// DeserializeBytes on an instance of the same type.
        /// </summary>
        public byte[] SerializeBytes()
        {
            return Protocol.Serialize(Serialize());
        }

        public void DeserializeBytes(byte[] bytes)
        {
            Deserialize(Protocol.Deserialize(bytes) as object[]);
        }

        /// <summary>
        /// Slot i receives the i-th sorted property. A type outside the map, such as a subclass
        /// from another assembly, makes the dictionary indexer throw.
        /// </summary>
        private object[] Serialize()
        {
            SerializedTypeContainer container = SerializedTypeContainerByType[GetType()];
            int length = container.PropertyContainers.Length;
            object[] objects = new object[length];

            for (int i = 0; i < length; ++i)
            {
                SerializeTo(objects, i, container.PropertyContainers[i]);
            }

            return objects;
        }

        private void Deserialize(object[] objects)
        {
            Type type = GetType();
            PropertyContainer[] propertyContainers = SerializedTypeContainerByType[type].PropertyContainers;
            // Only the overlap is read. With 5 properties and 3 values, properties 3 and 4 keep
            // their current values; with 3 properties and 5 values, the last two values are
            // ignored.
            int minLength = Mathf.Min(propertyContainers.Length, objects.Length);

            for (int i = 0; i < minLength; ++i)
            {
                DeserializeFrom(objects[i], propertyContainers[i]);
            }
        }

        private void SerializeTo(IList<object> objects, int index, PropertyContainer propertyContainer)
        {
            object propertyValue = propertyContainer.PropertyInfo.GetValue(this);

            if (propertyContainer.IsSerializedData)
            {
                SerializedData data = propertyValue as SerializedData;
                objects[index] = data?.Serialize();
            }
            else if (propertyContainer.IsArrayOfSerializedData || propertyContainer.IsListOfSerializedData)
            {
                SerializeCollectionTo(objects, index, propertyValue);
            }
            else
            {
                // Raw values, including primitive arrays such as int[], are stored by reference,
                // not copied.
                objects[index] = propertyValue;
            }
        }

        private void DeserializeFrom(object obj, PropertyContainer propertyContainer)
        {
            PropertyInfo property = propertyContainer.PropertyInfo;

            if (propertyContainer.IsSerializedData)
            {
                DeserializeFrom(obj, propertyContainer, property);
            }
            else if (propertyContainer.IsArrayOfSerializedData || propertyContainer.IsListOfSerializedData)
            {
                DeserializeCollectionFrom(
                    obj, propertyContainer.IsArrayOfSerializedData, propertyContainer, property);
            }
            else
            {
                SetPropertyValueIfCan(property, obj);
            }
        }

        private void DeserializeFrom(object obj, PropertyContainer propertyContainer, PropertyInfo property)
        {
            // An existing nested instance is filled in place, and only a null property gets a new
            // instance of the declared type. A null or empty incoming array leaves the property
            // untouched.
            SerializedData data = property.GetValue(this) as SerializedData
                                  ?? Activator.CreateInstance(propertyContainer.Type) as SerializedData;
            object[] bytes = obj as object[];

            if (bytes != null && bytes.Length != 0 && data != null)
            {
                data.Deserialize(bytes);
                SetPropertyValueIfCan(property, data);
            }
        }

        private void DeserializeCollectionFrom(
            object obj, bool isArray, PropertyContainer propertyContainer, PropertyInfo property)
        {
            // A null or non-array slot leaves the collection property as it was.
            if (obj is not object[] collectionObjects)
            {
                return;
            }

            Type collectionType = propertyContainer.CollectionType;
            // Arrays are sized to the incoming count. Lists are built with the property type's
            // parameterless constructor, so list properties need a concrete list class.
            IList collection = isArray
                ? Array.CreateInstance(collectionType, collectionObjects.Length)
                : Activator.CreateInstance(property.PropertyType) as IList;

            for (int i = 0; i < collectionObjects.Length; ++i)
            {
                DeserializeCollectionElement(collection, collectionType, isArray, collectionObjects[i], i);
            }

            SetPropertyValueIfCan(property, collection);
        }

        private void SetPropertyValueIfCan(PropertyInfo property, object value)
        {
            // Compares exact runtime types, so a null value, a subclass instance, or an int
            // offered to a long property is dropped without error.
            if (property.PropertyType == value?.GetType())
            {
                property.SetValue(this, value);
            }
        }

        private static Type GetType(int typeId)
        {
            return CollectionsUtil.GetOrDefault(typeId, TypeByTypeId);
        }

        private static int GetTypeId(Type type)
        {
            return CollectionsUtil.GetOrDefault(type, TypeIdByType);
        }

        private static void InitSerializedTypes()
        {
            // Only this assembly is scanned, and ids depend on class names alone. Classes with
            // equal names are left in GetTypes order. For example, ColorSerializedData always gets
            // a lower id than PoseSerializedData.
            Type[] types = SerializedBaseType.Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(SerializedBaseType) && !t.IsAbstract)
                .OrderBy(t => t.Name, StringUtil.OrdinalComparer)
                .ToArray();

            for (int i = 0; i < types.Length; ++i)
            {
                Type type = types[i];
                TypeIdByType[type] = i;
                TypeByTypeId[i] = type;
                SerializedTypeContainerByType[type] = CreateSerializedTypeContainerFor(type);
            }
        }

        private static SerializedTypeContainer CreateSerializedTypeContainerFor(Type type)
        {
            PropertyInfo[] propertyInfos = GetSortedSerializedProperties(type);
            PropertyContainer[] propertyContainers = Array.ConvertAll(propertyInfos, CreatePropertyContainerFor);

            return new SerializedTypeContainer {PropertyContainers = propertyContainers};
        }

        private static PropertyInfo[] GetSortedSerializedProperties(Type type)
        {
            // Inherited properties are included. For example, UniversalServerUserData's Data,
            // DataId, UserId and Version sort ordinally into slots 0 to 3. In LocalSerializedData
            // subclasses, Key sorts as "A", ahead of Data.
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => Attribute.IsDefined(p, SerializedPropertyAttributeType))
                .OrderBy(GetAttributeOrPropertyName, StringUtil.OrdinalComparer)
                .ToArray();
        }

        private static string GetAttributeOrPropertyName(PropertyInfo propertyInfo)
        {
            // Falls back to the property name when the attribute gives no Name.
            return propertyInfo.GetCustomAttribute<FirestorePropertyAttribute>().Name
                   ?? propertyInfo.Name;
        }

        private static PropertyContainer CreatePropertyContainerFor(PropertyInfo propertyInfo)
        {
            Type type = propertyInfo.PropertyType;
            // Any IList counts here, so a primitive array like int[] is a collection whose
            // elements are not SerializedData, and it is stored raw.
            bool isList = ListInterfaceType.IsAssignableFrom(type);
            bool isArray = isList && type.IsArray;
            // For non-array lists the first generic argument is taken as the element type, so such
            // list properties must be generic.
            Type itemType = isList ? isArray ? type.GetElementType() : type.GetGenericArguments()[0] : null;
            bool isSerializedDataCollection = itemType != null && itemType.IsSubclassOf(SerializedBaseType);

            return new PropertyContainer
            {
                PropertyInfo = propertyInfo,
                Type = type,
                CollectionType = isSerializedDataCollection ? itemType : null,
                IsSerializedData = type.IsSubclassOf(SerializedBaseType),
                IsArrayOfSerializedData = isSerializedDataCollection && isArray,
                IsListOfSerializedData = isSerializedDataCollection && !isArray
            };
        }

        private static void SerializeCollectionTo(IList<object> objects, int index, object propertyValue)
        {
            // A null or non-IList value leaves the slot at its initial null. Null or
            // non-SerializedData elements become null entries, which keeps element positions.
            if (propertyValue == null)
            {
                return;
            }

            if (propertyValue is not IList collection)
            {
                return;
            }

            int count = collection.Count;
            object[] collectionObjects = new object[count];

            for (int i = 0; i < count; ++i)
            {
                object collectionElement = collection[i];

                if (collectionElement != null && collectionElement is SerializedData data)
                {
                    collectionObjects[i] = data.Serialize();
                }
            }

            objects[index] = collectionObjects;
        }

        private static void DeserializeCollectionElement(
            IList collection, Type collectionType, bool isArray, object collectionObject, int index)
        {
            // Each element is a new instance of the declared element type, and it is filled only
            // if its entry is an array. A null entry therefore comes back as a default instance,
            // not as null.
            SerializedData data = Activator.CreateInstance(collectionType) as SerializedData;

            if (data != null && collectionObject is object[] collectionObjects)
            {
                data.Deserialize(collectionObjects);
            }

            if (isArray)
            {
                collection[index] = data;
            }
            else
            {
                collection?.Add(data);
            }
        }

        private class SerializedTypeContainer
        {
            public PropertyContainer[] PropertyContainers { get; set; }
        }

        /// <summary>
        /// Cached reflection facts for one property. CollectionType is set only for arrays or lists
        /// whose elements are SerializedData.
        /// </summary>
        private class PropertyContainer
        {
            public PropertyInfo PropertyInfo { get; set; }
            public Type Type { get; set; }
            public Type CollectionType { get; set; }
            public bool IsSerializedData { get; set; }
            public bool IsArrayOfSerializedData { get; set; }
            public bool IsListOfSerializedData { get; set; }
        }
    }
}
