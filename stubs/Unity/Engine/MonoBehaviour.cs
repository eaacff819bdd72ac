// Stand-in for the Unity engine's MonoBehaviour and ScriptableObject (UnityEngine): script components driven by EngineLoop, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        /// <summary>
        /// Only the IEnumerator overload exists here. Unity can also start a coroutine by method
        /// name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || gameObjectField == null || !gameObjectField.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.root == routine); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) return m;
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> live = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Register();
            return so;
        }
        internal void Register()
        {
            live.Add(this);
            EngineLoop.CallMessage(this, "Awake");
            EngineLoop.CallMessage(this, "OnEnable");
        }
    }
}
