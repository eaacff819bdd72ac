/*
 * Caches painted copies of materials, keyed by the source material, with one copy per mask in mask
 * order.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Constants;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Models {
    public static class PaintingModel {
        private static readonly Dictionary<Material, List<Material>> PaintedByMaterial = new Dictionary<Material, List<Material>>();
        private static int IdAlbedo => ShadersProperties.IdDetailAlbedoMap;
        private static int IdMask => ShadersProperties.IdDetailMask;

        public static List<Material> GetOrInitPainted(Material material, Texture2D detail, List<Texture2D> masks) {
            // The first call for a material decides its variants. Later calls return the cached
            // list even if they pass a different detail texture or masks.
            if (!PaintedByMaterial.ContainsKey(material)) {
                PaintedByMaterial[material] = InitPainted(material, detail, masks);
            }

            return PaintedByMaterial[material];
        }

        private static List<Material> InitPainted(Material material, Texture detail, IReadOnlyCollection<Texture2D> masks) {
            List<Material> materials = new List<Material>(masks.Count);

            // Only materials that already have a detail mask texture get painted copies. Others
            // get the original material repeated once per mask, so indexes still match the mask
            // list and painting leaves those materials unchanged.
            bool hasMask = material.HasProperty(IdMask) && material.GetTexture(IdMask) != null;
            foreach (Texture2D mask in masks) {
                if (hasMask) {
                    Material paintedMaterial = new Material(material);
                    paintedMaterial.EnableKeyword("_DETAIL_MULX2");
                    paintedMaterial.SetTexture(IdAlbedo, detail);
                    paintedMaterial.SetTexture(IdMask, mask);

                    materials.Add(paintedMaterial);
                }
                else {
                    materials.Add(material);
                }
            }

            return materials;
        }
    }
}
