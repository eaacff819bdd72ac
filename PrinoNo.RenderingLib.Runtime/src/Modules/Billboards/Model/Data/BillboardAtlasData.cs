/*
 * Serializable description of a billboard atlas: fragments, vertices, mesh entries and a material.
 * On activation BillboardsModule copies fragments and vertices into shared buffers and stores the
 * resulting ranges here, and group triangles index relative to them.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data
{
    [Serializable]
    public class BillboardAtlasData
    {
        public int _atlasIdHash;
        public BillboardFrag[] _frags = Array.Empty<BillboardFrag>();
        public string[] _fragsIds = Array.Empty<string>();
        public string[] _fragsNames = Array.Empty<string>();
        public Material _material;
        public BillboardAtlasData.Mesh[] _meshes = Array.Empty<Mesh>();
        public string[] _meshesIds = Array.Empty<string>();
        public string[] _meshesNames = Array.Empty<string>();
        public BillboardVert[] _vertices = Array.Empty<BillboardVert>();
        /// <summary>
        /// Multiplied by the triangle index and added to a mesh's vertex start when AddTriangles
        /// builds IndexVert.
        /// </summary>
        public uint _verticesShiftPerTriangle;
        
        [Serializable]
        public class Mesh
        {
            public int _materialIndex;
            public uint _numTriangles;
            public uint _verticesOffset;
        }
        
        public RangeReference ReferenceFrag { get; set; }
        public RangeReference ReferenceVert { get; set; }
    }
}
