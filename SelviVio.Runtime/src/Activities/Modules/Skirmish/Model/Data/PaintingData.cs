/*
 * Holds, for each painted renderer, its original shared materials and one material array per
 * painting level, as built by PaintingUtil.InitFor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data {
    public class PaintingData {
        public readonly List<PaintingRendererData> PaintingRenderers = new List<PaintingRendererData>();

        public void Add(Renderer renderer, Material[] origin, List<Material[]> paintedArrays) {
            PaintingRenderers.Add(new PaintingRendererData(renderer, origin, paintedArrays));
        }
        
        public class PaintingRendererData {
            public Renderer Renderer { get; }
            public Material[] Origin { get; }
            /// <summary>
            /// Index i holds the materials for painting level i. The list and arrays are kept by
            /// reference, not copied.
            /// </summary>
            public List<Material[]> PaintedArrays { get; }

            public PaintingRendererData(Renderer renderer, Material[] origin, List<Material[]> paintedArrays) {
                Renderer = renderer;
                Origin = origin;
                PaintedArrays = paintedArrays;
            }
        }
    }
}
