// Stand-in for the Unity engine's object cloning behind Object.Instantiate (UnityEngine): copies the whole tree, the
// serialized fields of its components and an animator's bone mapping, pointing references inside the cloned tree at the
// clone's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly StandIns = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var type = original.GetType();
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? (Object)Activator.CreateInstance(type, true) : original.ShallowClone();
                map[original] = copy;
                CopyFields(original, copy, typeof(Object), map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Register();
                return copy;
            }

            var root = CloneTree(source, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
                    CopyFields(from, to, BaseOf(from), map);
                    if (from is Animator animator)
                        foreach (var bone in animator.bones)
                            ((Animator)to).bones[bone.Key] = map.TryGetValue(bone.Value, out var own) ? (Transform)own : bone.Value;
                }
            root.name = source.name + "(Clone)";

            var rt = root.transformField;
            if (parent != null)
            {
                Vector3 worldPos = source.transform.position, worldScale = source.transform.lossyScale;
                Quaternion worldRot = source.transform.rotation;
                rt.parentField = parent;
                parent.children.Add(rt);
                if (worldSpace && position == null)
                {
                    rt.rotation = worldRot;
                    rt.localScale = Vector3.Scale(worldScale, new Vector3(Inv(parent.lossyScale.x), Inv(parent.lossyScale.y), Inv(parent.lossyScale.z)));
                    rt.position = worldPos;
                }
            }
            else if (position == null)
            {
                rt.rotation = source.transform.rotation;
                rt.position = source.transform.position;
            }
            if (rotation != null) rt.rotation = rotation.Value;
            if (position != null) rt.position = position.Value;
            EngineLoop.RefreshActivation(root);
            return (Object)map[original];
        }

        static float Inv(float v) { return v == 0 ? 0 : 1f / v; }

        static Type BaseOf(Component c)
        {
            if (c is MonoBehaviour) return typeof(MonoBehaviour);
            if (c is Behaviour) return typeof(Behaviour);
            return typeof(Component);
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            map[source] = go;
            go.activeSelfField = source.activeSelfField;
            go.tag = source.tag;
            go.layer = source.layer;
            var st = source.transformField;
            if (st is RectTransform srt)
            {
                var rt = go.transformField.ReplaceWithRect();
                rt.anchorMin = srt.anchorMin;
                rt.anchorMax = srt.anchorMax;
                rt.pivot = srt.pivot;
                rt.sizeDelta = srt.sizeDelta;
                rt.anchoredPosition = srt.anchoredPosition;
                rt.z = srt.z;
            }
            else go.transformField.localPositionField = st.localPositionField;
            go.transformField.localRotationField = st.localRotationField;
            go.transformField.localScaleField = st.localScaleField;
            map[st] = go.transformField;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
                if (copy is MonoBehaviour mb) EngineLoop.ComponentAdded(mb);
            }
            foreach (var child in st.children)
            {
                var childGo = CloneTree(child.gameObject, map);
                childGo.transformField.parentField = go.transformField;
                go.transformField.children.Add(childGo.transformField);
            }
            return go;
        }

        static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                bool standIn = t.Assembly == StandIns;
                foreach (var f in t.GetFields(Fields))
                {
                    // Like Unity, fields of other assemblies' types are copied only if they are
                    // public or marked SerializeField and are not readonly, const or
                    // NonSerialized, but fields of types in this assembly are copied even when
                    // private or readonly.
                    if (f.IsInitOnly && !standIn || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!standIn && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object value;
                    if (TryCopy(f.GetValue(from), f.FieldType, standIn, map, out value)) f.SetValue(to, value);
                }
            }
        }

        static bool TryCopy(object value, Type declared, bool standIn, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (value == null) return typeof(Object).IsAssignableFrom(declared) || declared == typeof(string);
            var type = value.GetType();
            if (value is Object o)
            {
                object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            // Any struct value is kept as is, while Unity copies only serializable structs,
            // meaning its own math types and those marked Serializable.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return true;
            if (value is Delegate) return false;
            // A plain object that was already copied is reused, so two fields sharing one object
            // still share one copy, whereas Unity's serializer without SerializeReference gives
            // each field its own copy.
            if (map.TryGetValue(value, out var seen)) { result = seen; return true; }
            if (type.IsArray)
            {
                var src = (Array)value;
                var elem = type.GetElementType();
                if (!IsSerializable(elem, standIn)) return false;
                var arr = Array.CreateInstance(elem, src.Length);
                map[value] = arr;
                for (int i = 0; i < src.Length; i++)
                {
                    object item;
                    TryCopy(src.GetValue(i), elem, standIn, map, out item);
                    arr.SetValue(item, i);
                }
                result = arr;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elem = type.GetGenericArguments()[0];
                if (!IsSerializable(elem, standIn)) return false;
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (var item in (IList)value)
                {
                    object copy;
                    TryCopy(item, elem, standIn, map, out copy);
                    list.Add(copy);
                }
                result = list;
                return true;
            }
            if (!IsSerializable(type, standIn) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return false;
            var clone = Activator.CreateInstance(type, true);
            map[value] = clone;
            CopyFields(value, clone, typeof(object), map);
            result = clone;
            return true;
        }

        static bool IsSerializable(Type type, bool standIn)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract && !typeof(Object).IsAssignableFrom(type)) return false;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return IsSerializable(type.GetElementType(), standIn);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0], standIn);
            if (typeof(IEnumerable).IsAssignableFrom(type) || type.IsGenericType && type.Assembly == typeof(object).Assembly) return false;
            return type.IsSerializable || standIn && !type.IsGenericType && type.Assembly == StandIns;
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
