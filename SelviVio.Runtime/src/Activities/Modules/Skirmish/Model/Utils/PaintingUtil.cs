/*
 * Builds painted material sets for skinned mesh renderers and switches between them. InitFor
 * records each renderer's original shared materials and, for each mask, an array of painted
 * variants taken from PaintingModel's cache. SwitchTo then assigns the array for a level, and
 * RestoreOrigin puts the originals back.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Models;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Model.Utils {
    public static class PaintingUtil {
        public static PaintingData InitFor(IEnumerable<SkinnedMeshRenderer> renderers, Texture2D detail, List<Texture2D> masks) {
            PaintingData paintingData = new PaintingData();
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers) {
                Material[] origin = skinnedMeshRenderer.sharedMaterials;
                // Example: a renderer with 2 materials and 3 masks gets 3 arrays of 2 materials,
                // where array i holds the i-th variant of each material.
                List<Material[]> arrays = new List<Material[]>(masks.Count);
                for (int i = 0; i < masks.Count; i++) {
                    Material[] paintedArray = new Material[origin.Length];
                    arrays.Add(paintedArray);
                    
                    for (int materialIndex = 0; materialIndex < origin.Length; materialIndex++) {
                        Material material = origin[materialIndex];
                        // The cache is keyed by material, so renderers that share a material also
                        // share its painted variants.
                        List<Material> painted = PaintingModel.GetOrInitPainted(material, detail, masks);
                        paintedArray[materialIndex] = painted[i];
                    }
                }
                
                paintingData.Add(skinnedMeshRenderer, origin, arrays);
            }
            return paintingData;
        }

        public static void RestoreOrigin(PaintingData data) {
            foreach (PaintingData.PaintingRendererData paintingRendererData in data.PaintingRenderers) {
                paintingRendererData.Renderer.sharedMaterials = paintingRendererData.Origin;
            }
        }

        public static void SwitchTo(int paintingLevel, PaintingData data) {
            foreach (PaintingData.PaintingRendererData paintingRendererData in data.PaintingRenderers) {
                List<Material[]> arrays = paintingRendererData.PaintedArrays;
                // Levels out of range are clamped: with 3 arrays, level 5 uses array 2 and level
                // -1 uses array 0. At least one mask is needed for this to give a valid index.
                int arrayIndex = Mathf.Clamp(paintingLevel, 0, arrays.Count - 1);
                paintingRendererData.Renderer.sharedMaterials = paintingRendererData.PaintedArrays[arrayIndex];
            }
        }
    }
}
