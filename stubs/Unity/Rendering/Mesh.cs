// Stand-in for the Unity engine's Mesh and its buffer descriptions (UnityEngine, UnityEngine.Rendering) and MeshFilter:
// nothing is drawn; a mesh holds its vertex streams and index buffer as bytes, its sub-meshes, and real bounds.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum VertexAttribute
    {
        Position = 0,
    }

    public enum VertexAttributeFormat
    {
        Float32 = 0,
    }

    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1,
    }

    [Flags]
    public enum MeshUpdateFlags
    {
        Default = 0,
        DontValidateIndices = 1,
        DontResetBoneBounds = 2,
        DontNotifyMeshUsers = 4,
        DontRecalculateBounds = 8,
    }

    public struct VertexAttributeDescriptor
    {
        public VertexAttributeDescriptor(VertexAttribute attribute = VertexAttribute.Position,
            VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0)
        {
            this.attribute = attribute;
            this.format = format;
            this.dimension = dimension;
            this.stream = stream;
        }

        public VertexAttribute attribute { get; set; }
        public VertexAttributeFormat format { get; set; }
        public int dimension { get; set; }
        public int stream { get; set; }
    }

    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
        {
            this.indexStart = indexStart;
            this.indexCount = indexCount;
            this.topology = topology;
            bounds = default;
            firstVertex = 0;
            vertexCount = 0;
        }

        public int indexStart { get; set; }
        public int indexCount { get; set; }
        public MeshTopology topology { get; set; }
        public Bounds bounds { get; set; }
        public int firstVertex { get; set; }
        public int vertexCount { get; set; }
    }
}

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
    }

    public sealed class Mesh : Object
    {
        const int MaxStreams = 4;

        VertexAttributeDescriptor[] layout = { new VertexAttributeDescriptor() };
        readonly byte[][] streams = new byte[MaxStreams][];
        int vertices;
        byte[] indexBytes = Array.Empty<byte>();
        IndexFormat indexFormat = IndexFormat.UInt16;
        readonly List<SubMeshDescriptor> subMeshes = new List<SubMeshDescriptor> { new SubMeshDescriptor(0, 0) };

        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count > Math.Max(0, value)) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value) subMeshes.Add(new SubMeshDescriptor(0, 0));
            }
        }

        // Only a hint for the GPU upload in the engine.
        public void MarkDynamic() { }

        static int FormatSize(VertexAttributeFormat format) => 4;

        int Stride(int stream)
        {
            int stride = 0;
            foreach (var a in layout)
                if (a.stream == stream) stride += FormatSize(a.format) * a.dimension;
            return stride;
        }

        public void SetVertexBufferParams(int vertexCount, params VertexAttributeDescriptor[] attributes)
        {
            layout = (VertexAttributeDescriptor[])attributes.Clone();
            vertices = vertexCount;
            for (int s = 0; s < MaxStreams; s++)
            {
                int stride = Stride(s);
                streams[s] = stride > 0 ? new byte[stride * vertexCount] : null;
            }
        }

        public void SetVertexBufferData<T>(T[] data, int dataStart, int meshBufferStart, int count, int stream = 0,
            MeshUpdateFlags flags = MeshUpdateFlags.Default) where T : struct
        {
            byte[] target = streams[stream] ?? throw new ArgumentException("Mesh: vertex stream " + stream + " has no attributes");
            int size = Marshal.SizeOf<T>();
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data, dataStart, count));
            if (meshBufferStart * size + bytes.Length > target.Length)
                throw new ArgumentOutOfRangeException(nameof(count), "Mesh: vertex data goes past the vertex buffer");
            bytes.CopyTo(target.AsSpan(meshBufferStart * size));
        }

        public void SetIndexBufferParams(int indexCount, IndexFormat format)
        {
            indexFormat = format;
            indexBytes = new byte[indexCount * (format == IndexFormat.UInt16 ? 2 : 4)];
        }

        public void SetIndexBufferData<T>(List<T> data, int dataStart, int meshBufferStart, int count,
            MeshUpdateFlags flags = MeshUpdateFlags.Default) where T : struct
        {
            // Unity checks index values against the vertex count unless DontValidateIndices is
            // set. This stub ignores the flags and never checks the index values. An index outside
            // the vertices is only skipped later by RecalculateBounds.
            int size = Marshal.SizeOf<T>();
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(CollectionsMarshal.AsSpan(data).Slice(dataStart, count));
            if (meshBufferStart * size + bytes.Length > indexBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(count), "Mesh: index data goes past the index buffer");
            bytes.CopyTo(indexBytes.AsSpan(meshBufferStart * size));
        }

        int IndexAt(int i) => indexFormat == IndexFormat.UInt16
            ? BitConverter.ToUInt16(indexBytes, i * 2)
            : (int)BitConverter.ToUInt32(indexBytes, i * 4);

        int IndexCount => indexBytes.Length / (indexFormat == IndexFormat.UInt16 ? 2 : 4);

        public void SetSubMeshes(SubMeshDescriptor[] desc, MeshUpdateFlags flags = MeshUpdateFlags.Default)
        {
            subMeshes.Clear();
            foreach (var d in desc)
            {
                if (d.indexStart < 0 || d.indexCount < 0 || d.indexStart + d.indexCount > IndexCount)
                    throw new ArgumentException("Mesh: sub-mesh indices go past the index buffer");
                subMeshes.Add(d);
            }
            if ((flags & MeshUpdateFlags.DontRecalculateBounds) == 0) RecalculateBounds();
        }

        // Reads the position attribute (x, y and z if present) of a vertex from its stream.
        bool TryGetPosition(int vertex, out Vector3 position)
        {
            position = default;
            for (int i = 0; i < layout.Length; i++)
            {
                VertexAttributeDescriptor a = layout[i];
                if (a.attribute != VertexAttribute.Position) continue;
                byte[] s = streams[a.stream];
                if (s == null || a.dimension < 2) return false;
                int offset = 0;
                for (int j = 0; j < i; j++)
                    if (layout[j].stream == a.stream) offset += FormatSize(layout[j].format) * layout[j].dimension;
                int o = vertex * Stride(a.stream) + offset;
                float z = a.dimension >= 3 ? BitConverter.ToSingle(s, o + 8) : 0f;
                position = new Vector3(BitConverter.ToSingle(s, o), BitConverter.ToSingle(s, o + 4), z);
                return true;
            }
            return false;
        }

        static Bounds FromMinMax(Vector3 min, Vector3 max) => new Bounds((min + max) * 0.5f, max - min);

        // Each sub-mesh's bounds and vertex range come from the vertices its indices use; the mesh bounds hold them all.
        public void RecalculateBounds()
        {
            bool any = false;
            Vector3 meshMin = default, meshMax = default;
            for (int m = 0; m < subMeshes.Count; m++)
            {
                SubMeshDescriptor d = subMeshes[m];
                bool found = false;
                Vector3 min = default, max = default;
                int first = int.MaxValue, last = -1;
                for (int i = d.indexStart; i < d.indexStart + d.indexCount; i++)
                {
                    int v = IndexAt(i);
                    if (v < 0 || v >= vertices || !TryGetPosition(v, out Vector3 p)) continue;
                    first = Math.Min(first, v);
                    last = Math.Max(last, v);
                    if (!found) { min = max = p; found = true; }
                    else { min = Min(min, p); max = Max(max, p); }
                }
                d.bounds = found ? FromMinMax(min, max) : default;
                d.firstVertex = found ? first : 0;
                d.vertexCount = found ? last - first + 1 : 0;
                subMeshes[m] = d;
                if (!found) continue;
                if (!any) { meshMin = min; meshMax = max; any = true; }
                else { meshMin = Min(meshMin, min); meshMax = Max(meshMax, max); }
            }
            bounds = any ? FromMinMax(meshMin, meshMax) : default;
        }

        static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
