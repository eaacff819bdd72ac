// Stand-in for the Unity engine's GPU side (UnityEngine: GraphicsBuffer, Graphics, SystemInfo, QualitySettings, ScaleMode;
// UnityEngine.Rendering: AsyncGPUReadbackRequest, GraphicsDeviceType, CopyTextureSupport, RenderingThreadingMode; FormatUsage): there is no graphics device,
// so SystemInfo reports none; buffers hold their bytes and texture copies move real pixels.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2,
    }

    public sealed class GraphicsBuffer : IDisposable
    {
        [Flags]
        public enum Target
        {
            Index = 2,
            Structured = 16,
        }

        internal byte[] data;

        public GraphicsBuffer(Target target, int count, int stride)
        {
            if (count <= 0 || stride <= 0) throw new ArgumentException("GraphicsBuffer: count and stride must be positive");
            this.target = target;
            this.count = count;
            this.stride = stride;
            data = new byte[count * stride];
        }

        public Target target { get; }
        public int count { get; }
        public int stride { get; }

        public void SetData(Array data)
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int bytes = Buffer.ByteLength(data);
                CheckRange(0, bytes);
                Marshal.Copy(handle.AddrOfPinnedObject(), this.data, 0, bytes);
            }
            finally
            {
                handle.Free();
            }
        }

        public void SetData<T>(T[] data, int managedBufferStartIndex, int graphicsBufferStartIndex, int count) where T : struct
            => Write(new ReadOnlySpan<T>(data, managedBufferStartIndex, count), graphicsBufferStartIndex);

        internal void Write<T>(ReadOnlySpan<T> items, int graphicsBufferStartIndex) where T : struct
        {
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(items);
            int offset = graphicsBufferStartIndex * Marshal.SizeOf<T>();
            CheckRange(offset, bytes.Length);
            bytes.CopyTo(data.AsSpan(offset));
        }

        void CheckRange(int offset, int length)
        {
            if (data == null) throw new ObjectDisposedException(nameof(GraphicsBuffer));
            if (offset < 0 || offset + length > data.Length)
                throw new ArgumentException("GraphicsBuffer: data goes past the buffer's " + data.Length + " bytes");
        }

        public void Release() => data = null;
        public void Dispose() => Release();
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, Vector2.one, Vector2.zero);

        // Draws the source into the target through uv * scale + offset, sampled bilinearly.
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            // A null dest throws NullReferenceException here, unlike Unity, where a null dest
            // draws to the screen.
            int w = dest.width, h = dest.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    float u = (x + 0.5f) / w * scale.x + offset.x;
                    float v = (y + 0.5f) / h * scale.y + offset.y;
                    dest.pixels[y * w + x] = Texture.ToColor32(source != null ? source.Sample(u, v) : new Color(0f, 0f, 0f, 0f));
                }
            }
        }

        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src == null) throw new ArgumentNullException(nameof(src));
            if (dst == null) throw new ArgumentNullException(nameof(dst));
            if (src.width != dst.width || src.height != dst.height || src.faces != dst.faces)
                throw new ArgumentException("Graphics.CopyTexture: source and destination sizes differ");
            Array.Copy(src.pixels, dst.pixels, src.pixels.Length);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed answers for a device without graphics, whatever the machine has, whereas
        /// Unity reports the real device and gives Null only when run without graphics.
        /// </summary>
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static bool supportsComputeShaders => false;
        public static int maxComputeBufferInputsVertex => 0;
        public static int supportedRandomWriteTargetCount => 0;
        public static CopyTextureSupport copyTextureSupport => CopyTextureSupport.None;
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int graphicsShaderLevel => 0;
        public static RenderingThreadingMode renderingThreadingMode => RenderingThreadingMode.Direct;
        // This machine's memory in megabytes.
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static bool supportsAsyncCompute => false;
        public static bool supportsAsyncGPUReadback => false;
        public static bool supportsGeometryShaders => false;
        public static bool supportsGpuRecorder => false;
        public static bool supportsMipStreaming => false;
        public static bool supportsMultisampleAutoResolve => false;
        public static bool supportsRayTracing => false;
        public static bool supportsSetConstantBuffer => false;
        public static int maxComputeBufferInputsCompute => 0;
        public static int maxComputeBufferInputsDomain => 0;
        public static int maxComputeBufferInputsFragment => 0;
        public static int maxComputeBufferInputsGeometry => 0;
        public static int maxComputeBufferInputsHull => 0;
        public static int maxComputeWorkGroupSize => 0;
        // Textures are pixel arrays in memory here; this is the usual limit of a desktop device.
        public static int maxTextureSize => 16384;
        public static int supportedRenderTargetCount => 1;

        // Every format this stand-in's textures know is held as 8-bit RGBA pixels, for any use.
        public static bool IsFormatSupported(GraphicsFormat format, FormatUsage usage) => format != GraphicsFormat.None;
    }

    public static class QualitySettings
    {
        static int level;

        public static int antiAliasing { get; set; }
        public static RenderPipelineAsset renderPipeline { get; set; } = new UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset();

        public static int GetQualityLevel() => level;
        /// <summary>
        /// Only stores the index and ignores applyExpensiveChanges, unlike Unity, which also
        /// applies that level's settings, such as antiAliasing and the render pipeline.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum FormatUsage
    {
        Sample = 0,
        Linear = 1,
        Render = 3,
        Blend = 4,
        GetPixels = 5,
        SetPixels = 6,
        ReadPixels = 8,
    }
}

namespace UnityEngine.Rendering
{
    public enum RenderingThreadingMode
    {
        Direct = 0,
    }

    public enum GraphicsDeviceType
    {
        Null = 4,
        OpenGLES3 = 11,
    }

    [Flags]
    public enum CopyTextureSupport
    {
        None = 0,
        RTToTexture = 16,
    }

    public struct AsyncGPUReadbackRequest
    {
        readonly byte[] bytes;

        internal AsyncGPUReadbackRequest(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Always true, because the bytes are taken when the request is made, whereas in Unity a
        /// request completes frames later and must be polled or waited on.
        /// </summary>
        public bool done => true;
        public bool hasError => bytes == null;

        /// <summary>
        /// The layer argument is ignored, unlike Unity, which returns the data of the given layer.
        /// </summary>
        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            if (bytes == null) throw new InvalidOperationException("AsyncGPUReadbackRequest: the request failed");
            return new NativeArray<T>(MemoryMarshal.Cast<byte, T>(bytes).ToArray(), Allocator.Temp);
        }

        internal static AsyncGPUReadbackRequest FromTexture(Texture texture)
        {
            if (texture?.pixels == null) return new AsyncGPUReadbackRequest(null);
            return new AsyncGPUReadbackRequest(MemoryMarshal.AsBytes(texture.pixels.AsSpan()).ToArray());
        }

        internal static AsyncGPUReadbackRequest FromBuffer(GraphicsBuffer buffer, int size, int offset)
        {
            if (buffer?.data == null || offset < 0 || size < 0 || offset + size > buffer.data.Length)
                return new AsyncGPUReadbackRequest(null);
            return new AsyncGPUReadbackRequest(buffer.data.AsSpan(offset, size).ToArray());
        }
    }
}
