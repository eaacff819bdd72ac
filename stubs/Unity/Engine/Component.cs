// Stand-in for the Unity engine's Component and Behaviour (UnityEngine): a part attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject { get { return gameObjectField; } }
        /// <summary>
        /// A component that is not attached to a GameObject gives null here; in Unity every
        /// component belongs to a GameObject, so a live one always has a transform.
        /// </summary>
        public Transform transform { get { return gameObjectField?.transformField; } }
        public override string name { get { return gameObjectField != null ? gameObjectField.name : base.name; } set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; } }
        public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }
        public bool CompareTag(string tag) { return gameObjectField.CompareTag(tag); }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return gameObjectField.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { gameObjectField.GetComponents(results); }
        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectField.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectField.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return gameObjectField.GetComponentInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                EngineLoop.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return !destroyed && enabledField && gameObjectField != null && gameObjectField.activeInHierarchy; } }
    }
}
