// Stand-in for the Unity engine's GameObject (UnityEngine): a node of the scene tree holding components, active state, tag, layer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only Quad of Unity's primitive types exists here, with Unity's value of 5.
    /// </summary>
    public enum PrimitiveType { Quad = 5 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal bool lifeActive;
        internal bool dontDestroyOnLoad, isAsset;
        internal Scene sceneField;
        string tagField = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool build)
        {
            this.name = name;
            sceneField = SceneManager.loadingScene ?? SceneManager.GetActiveScene();
            isAsset = EngineLoop.buildingAsset;
            if (!isAsset) all.Add(this);
            transformField = new Transform();
            AttachComponent(transformField);
            if (build) EngineLoop.RefreshActivation(this);
        }

        public Transform transform { get { return transformField; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                var p = transformField.parentField;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>
        /// Any string is accepted as a tag, whereas Unity raises an error for a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get { return tagField; } set { tagField = value; } }
        /// <summary>
        /// Any int is kept as the layer, whereas Unity accepts only 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// An undefined tag simply compares unequal here, while Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return tagField == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            EngineLoop.RefreshActivation(this);
        }

        internal void AttachComponent(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transformField;
            if (componentType == typeof(RectTransform))
                return transformField as RectTransform ?? transformField.ReplaceWithRect();
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in req.required)
                    if (required != null && GetComponent(required) == null) AddComponent(required);
            if (Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it already has one");
                return null;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && o == null);
        }
        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        internal IEnumerable<Component> LiveComponents(Type type)
        {
            foreach (var c in components.ToArray())
                if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        public T[] GetComponents<T>() { return LiveComponents(typeof(T)).Cast<T>().ToArray(); }
                public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(LiveComponents(typeof(T)).Cast<T>()); }

        IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transformField.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = transformField; t != null; t = t.parentField)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        // As in the engine, the object's own component is found even when the object is inactive.
        public T GetComponentInChildren<T>(bool includeInactive) { return LiveComponents(typeof(T)).Cast<T>().Concat(GetComponentsInChildren<T>(includeInactive)).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.LiveComponents(type)).ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().FirstOrDefault(); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent(typeof(T), includeInactive).Cast<T>()); }
        Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g.LiveComponents(type)).ToArray();
        }

        // A unit quad facing -Z: a mesh (only its name and bounds; it is never drawn), a renderer and a collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)) };
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            return go;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in all.ToArray())
                {
                    if (go.destroyed || !go.activeInHierarchy || go.transformField.parentField != null || go.name != first) continue;
                    if (slash < 0) return go;
                    var t = go.transformField.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }
    }
}
