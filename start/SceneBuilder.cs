using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Builds scene objects as the engine loads them: a component's serialized engine-object fields that the scene
    /// would set get new blank objects of their type, so that the component runs as it does in a scene.
    /// </summary>
    public static class SceneBuilder
    {
        const int MaxDepth = 6;

        static int _assets;

        /// <summary>
        /// The concrete type that a scene holds in a field of an abstract component type.
        /// </summary>
        public static readonly Dictionary<Type, Type> Substitutes = new Dictionary<Type, Type>
        {
            { typeof(TMP_Text), typeof(TextMeshProUGUI) },
            { typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
            { typeof(UnityEngine.UI.MaskableGraphic), typeof(UnityEngine.UI.Image) }
        };

        public static T Add<T>(Transform parent, string name = null, bool active = true) where T : Component
        {
            return (T)Add(typeof(T), parent, name, active);
        }

        public static Component Add(Type type, Transform parent, string name = null, bool active = true)
        {
            return Add(type, parent, name ?? type.Name, active, new List<Type>(), null);
        }

        /// <summary>
        /// As Add, with `set` setting the fields that the scene sets before the rest is filled and before Awake.
        /// </summary>
        public static T Add<T>(Transform parent, string name, bool active, Action<T> set) where T : Component
        {
            return (T)Add(typeof(T), parent, name ?? typeof(T).Name, active, new List<Type>(), c => set((T)c));
        }

        public static void Fill(Component component)
        {
            FillObject(component, component.transform, new List<Type> { component.GetType() });
        }

        /// <summary>
        /// A filled object kept out of the scene, as a prefab is: it never awakes; Instantiate makes live copies.
        /// </summary>
        public static T AddAsset<T>(string name = null) where T : Component
        {
            return (T)AddAsset(typeof(T), name);
        }

        public static Component AddAsset(Type type, string name = null)
        {
            return AddAsset(type, name ?? type.Name, new List<Type>());
        }

        /// <summary>
        /// Sets a serialized field (found through the base classes), as the scene sets it.
        /// </summary>
        public static void Set(object target, string fieldName, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(fieldName, flags);
                if (field == null) continue;
                field.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        static Component AddAsset(Type type, string name, List<Type> chain)
        {
            string path = "SceneBuilder/" + (++_assets) + "/" + name;
            Resources.Register(path, () => Add(type, null, name, true, chain).gameObject);
            return (Component)Resources.Load(path, type);
        }

        // A new object, inactive until filled, so that Awake sees the filled fields.
        static Component Add(Type type, Transform parent, string name, bool active, List<Type> chain, Action<Component> set = null)
        {
            var go = NewObject(name, parent);
            AddRequired(go, type);
            var component = go.AddComponent(type);
            if (component is UnityEngine.UI.Toggle) Label(go.transform, chain);
            set?.Invoke(component);
            chain.Add(type);
            FillObject(component, go.transform, chain);
            chain.RemoveAt(chain.Count - 1);
            go.SetActive(active);
            return component;
        }

        // A toggle made as a new object carries its label, as the engine's UI menu makes it: a text named "Label", with
        // the parts that the scene puts on its texts (a substitute component that requires a text: its localizer). The
        // text is the label's localization id (a localizer with no id takes its text as one): "tgl." and the toggle's
        // name after "toggle", where the shipped localization has that id; a toggle that the program labels has none.
        static void Label(Transform toggle, List<Type> chain)
        {
            var label = Add(typeof(TextMeshProUGUI), toggle, "Label", true, chain);
            string id = "tgl." + (toggle.name.StartsWith("toggle", StringComparison.Ordinal) ? toggle.name.Substring("toggle".Length) : toggle.name);
            if (LabelIds.Contains(id)) ((TMP_Text)label).text = id;
            foreach (var part in Substitutes.Values.Distinct().Where(t => t != null && RequiresText(t)))
                FillObject(label.gameObject.AddComponent(part), label.transform, chain);
        }

        static HashSet<string> LabelIds => _labelIds ??= new HashSet<string>(ShippedData.ReadText("localization.tsv").Split('\n').Select(row => row.Split('\t')[0]));
        static HashSet<string> _labelIds;

        static bool RequiresText(Type type)
        {
            return Requires(type, typeof(TMP_Text));
        }

        // A component that requires another finds it on its own object, where the engine puts it: a field of that type
        // holds the object's own one.
        static bool Requires(Type type, Type required)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var data in t.GetCustomAttributesData())
                    if (data.AttributeType == typeof(RequireComponent) && data.ConstructorArguments.Any(a => a.Value as Type == required))
                        return true;
            return false;
        }

        static GameObject NewObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
            {
                if (parent is RectTransform) go.AddComponent<RectTransform>();
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        // A required component of an abstract type is met by the concrete one that the scene holds.
        static void AddRequired(GameObject go, Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var data in t.GetCustomAttributesData())
                {
                    if (data.AttributeType != typeof(RequireComponent)) continue;
                    foreach (var argument in data.ConstructorArguments)
                    {
                        var required = argument.Value as Type;
                        if (required == null || !(required.IsAbstract || required.IsInterface) || go.GetComponent(required) != null) continue;
                        var concrete = ConcreteComponent(required);
                        if (concrete == null) continue;
                        AddRequired(go, concrete);
                        go.AddComponent(concrete);
                    }
                }
        }

        static void FillObject(object target, Transform owner, List<Type> chain)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                var current = field.GetValue(target);
                if (current != null && !(current is UnityEngine.Object o && o == null)) continue;
                object value = (IsAutoSet(field) || Requires(target.GetType(), field.FieldType)) && target is Component component
                    ? OwnComponent(component.gameObject, field.FieldType, chain)
                    : IsPrefab(field) && typeof(Component).IsAssignableFrom(field.FieldType) && ConcreteComponent(field.FieldType) != null
                        ? AddAsset(ConcreteComponent(field.FieldType), FieldObjectName(field), chain)
                        : NewValue(field.FieldType, FieldObjectName(field), owner, chain);
                if (value != null) field.SetValue(target, value);
            }
        }

        // An [AutoSet] field holds the object itself or its own component of the type, as the editor sets it.
        static object OwnComponent(GameObject go, Type type, List<Type> chain)
        {
            if (type == typeof(GameObject)) return go;
            var own = go.GetComponent(type);
            if (own != null) return own;
            var concrete = ConcreteComponent(type);
            if (concrete == null) return null;
            AddRequired(go, concrete);
            var added = go.AddComponent(concrete);
            chain.Add(concrete);
            FillObject(added, go.transform, chain);
            chain.RemoveAt(chain.Count - 1);
            return added;
        }

        static bool IsAutoSet(FieldInfo field)
        {
            foreach (var attribute in field.GetCustomAttributes(true))
                if (attribute.GetType().Name == "AutoSetAttribute") return true;
            return false;
        }

        // A field that names a prefab points at an asset outside the scene.
        static bool IsPrefab(FieldInfo field)
        {
            return field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static object NewValue(Type type, string name, Transform owner, List<Type> chain)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (chain.Count > MaxDepth || chain.Contains(type)) return null;
            if (type == typeof(GameObject) && name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                return AddAsset(typeof(Transform), name, chain).gameObject;
            if (type == typeof(GameObject))
            {
                var go = NewObject(name, owner);
                go.SetActive(true);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var concrete = ConcreteComponent(type);
                if (concrete == null) return null;
                var component = Add(concrete, owner, name, true, chain);
                return type == typeof(Transform) || type == typeof(RectTransform) ? component.transform : component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                chain.Add(type);
                FillObject(so, owner, chain);
                chain.RemoveAt(chain.Count - 1);
                return so;
            }
            if (IsSerializableClass(type))
            {
                var value = Activator.CreateInstance(type, true);
                chain.Add(type);
                FillObject(value, owner, chain);
                chain.RemoveAt(chain.Count - 1);
                return value;
            }
            return null;
        }

        // An abstract component type is held in the scene by one of its concrete types: the substitute, or else the
        // first concrete subtype by name.
        static Type ConcreteComponent(Type type)
        {
            Type substitute;
            if (Substitutes.TryGetValue(type, out substitute)) return substitute;
            if (type.IsGenericTypeDefinition) return null;
            if (!type.IsAbstract && !type.IsInterface) return type;
            substitute = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && typeof(Component).IsAssignableFrom(t) && type.IsAssignableFrom(t))
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .FirstOrDefault();
            Substitutes[type] = substitute;
            return substitute;
        }

        // A plain [Serializable] class field, created by the engine when it loads the object.
        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type.IsSerializable
                && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !typeof(IEnumerable).IsAssignableFrom(type) && type.Namespace != null && !type.Namespace.StartsWith("System")
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        // Public instance fields and [SerializeField] non-public ones, through the base classes, as the engine serializes them.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var types = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                types.Insert(0, t);
            // Base class fields first, as the engine orders them.
            foreach (var t in types)
            {
                foreach (var field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) continue;
                    if (!field.IsPublic && !Attribute.IsDefined(field, typeof(SerializeField))) continue;
                    yield return field;
                }
            }
        }

        static string FieldObjectName(FieldInfo field)
        {
            string name = field.Name;
            if (name.StartsWith("<") && name.Contains(">")) name = name.Substring(1, name.IndexOf('>') - 1);
            return name.TrimStart('_');
        }
    }
}
