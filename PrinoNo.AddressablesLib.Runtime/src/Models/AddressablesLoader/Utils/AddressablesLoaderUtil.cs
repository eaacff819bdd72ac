/*
 * Copies cached addressable assets into components and material arrays, using index arrays that
 * point into the data's key arrays and giving null assets when the data is released. ApplyMeshes
 * and UpdateMaterialsData look assets up by key through AddressablesModel.GetAsset, while
 * ApplyMaterials only assigns arrays that UpdateMaterialsData filled beforehand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model;
using PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Data;

namespace PrinoNo.AddressablesLib.Runtime.Models.AddressablesLoader.Utils
{
    public static class AddressablesLoaderUtil
    {
        public static void ApplyMaterials<T>(IReadOnlyList<T> renderers, IReadOnlyList<int> indices,
            AddressablesLoaderData data) where T : Renderer
        {
            for (var i = 0; i < renderers.Count; i++)
            {
                // The renderer gets the MaterialsData's own array, so renderers with the same
                // index share it; every renderer needs a valid index because negatives are not
                // skipped.
                renderers[i].sharedMaterials = data._materialsData[indices[i]]._materials;
            }
        }

        public static void ApplyMeshes<T>(IReadOnlyList<T> components, IReadOnlyList<int> indices, Action<T, Mesh> setMesh,
            AddressablesLoaderData data) where T : Component
        {
            // Read once so the whole loop uses one released state.
            var isReleased = data._isReleased;
            var keys = data._meshKeys;

            for (var i = 0; i < components.Count; i++)
            {
                var keyIndex = indices[i];

                if (keyIndex < 0)
                {
                    continue;
                }

                // When released the mesh is cleared to null; otherwise keyIndex 2, for example,
                // looks up the asset for keys[2].
                var mesh = isReleased ? null : AddressablesModel.GetAsset<Mesh>(keys[keyIndex]);
                setMesh(components[i], mesh);
            }
        }

        public static void UpdateMaterialsData(AddressablesLoaderData data)
        {
            var keys = data._materialKeys;
            var isReleased = data._isReleased;

            foreach (var matData in data._materialsData)
            {
                for (var j = 0; j < matData._keysIndices.Length; j++)
                {
                    var keyIndex = matData._keysIndices[j];

                    if (keyIndex < 0)
                    {
                        continue;
                    }

                    var material =
                        isReleased ? null : AddressablesModel.GetAsset<Material>(keys[keyIndex]);

                    // Writes in place, so _materials must be at least as long as _keysIndices;
                    // ApplyMaterials later hands this same array to renderers.
                    matData._materials[j] = material;
                }
            }
        }
    }
}
