/*
 * Recycles Material copies, grouped by the draft material they were made from. Get pops a released
 * copy for that draft and overwrites its properties from the draft, or makes a new copy. Release
 * pushes the copy back under the draft it is given, so callers must release a copy with the same
 * draft they got it with.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace PrinoNo.CoreLib.Runtime.Patterns.Pool
{
    public static class PoolMaterials
    {
        private class MaterialsDictionary : Dictionary<Material, Stack<Material>> { }
        private static readonly MaterialsDictionary DictionaryFree = new MaterialsDictionary();
        
        public static Material Get(Material draft)
        {
            Stack<Material> free = GetFree(draft);
            
            if (free.Count > 0)
            {
                Material result = free.Pop();
                result.CopyPropertiesFromMaterial(draft);
                return result;
            }

            return new Material(draft);
        }

        public static void Release(Material instance, Material draft)
        {
            GetFree(draft).Push(instance);
        }

        private static Stack<Material> GetFree(Material draft)
        {
            return CollectionsUtil.GetOrAddNew<Material, Stack<Material>>(draft, DictionaryFree);
        }
    }
}
