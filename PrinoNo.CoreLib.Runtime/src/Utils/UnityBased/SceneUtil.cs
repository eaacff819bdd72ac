/*
 * Gathers components of type T from the root GameObjects of the active scene only, passing the
 * child and inactive flags on to GameObjectUtil.GetAllComponents.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
    public static class SceneUtil
    {
        public static IEnumerable<UnityEngine.GameObject> GetRootGameObjects()
        {
            return SceneManager.GetActiveScene().GetRootGameObjects();
        }
        
        public static List<T> GetAllComponents<T>(bool includeChildren = true, bool includeInactive = true)
        {
            return GameObjectUtil.GetAllComponents<T>(GetRootGameObjects().ToList(), includeChildren, includeInactive);
        }
    }
}
