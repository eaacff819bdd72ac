/*
 * Gives each MonoBehaviour type T one shared instance. The first read of Instance finds an
 * existing T in the loaded scenes, or creates a GameObject named after T with T added. In play
 * mode, a root-level instance is kept across scene loads. HasInstance checks without creating
 * anything.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Patterns.Singleton
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        // global access instance
        private static T _instance;

        public static bool HasInstance => _instance != null;

        public static T Instance
        {
            get
            {
                // Unity's null check also sees a destroyed instance, which is then looked up
                // again. While quitting, nothing is created and the current value, possibly null,
                // is returned.
                if (_instance == null && !ApplicationUtil.IsQuitting)
                {
                    _instance = FindObjectOfType<T>();
                    
                    if (_instance == null)
                    {
                        GameObject singletonObject = new GameObject(typeof(T).Name);
                        _instance = singletonObject.AddComponent<T>();
                    }

                    // dont destroy it when scene is changed if it's in play mode and has no parent
                    if (Application.isPlaying && _instance.transform.parent == null)
                    {
                        DontDestroyOnLoad(_instance);
                    }
                }

                return _instance;
            }
        }
    }
}
