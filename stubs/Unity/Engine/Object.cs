// Stand-in for the Unity engine's base Object (UnityEngine.Object): identity, null-equality once destroyed, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        /// <summary>
        /// Ids here count up from 1, while Unity gives objects made at run time negative instance
        /// ids.
        /// </summary>
        int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed, destroying;

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

        public int GetInstanceID() { return instanceId; }

        internal Object ShallowClone()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextId;
            copy.destroyed = copy.destroying = false;
            return copy;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, whereas Unity refuses to destroy an asset unless
        /// it is true; any object that is not already null or destroyed goes straight to
        /// EngineLoop.DestroyNow.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            var root = go.transform.root.gameObject;
            root.dontDestroyOnLoad = true;
            root.sceneField = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return FindObjectsOfType<T>(includeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            foreach (var so in ScriptableObject.live)
                if (!so.destroyed && type.IsInstanceOfType(so)) result.Add(so);
            return result.ToArray();
        }
    }
}
