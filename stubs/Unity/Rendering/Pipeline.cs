// Stand-in for the Unity engine's scriptable render pipeline (UnityEngine.Rendering, UnityEngine.Rendering.Universal,
// UnityEngine.Experimental.Rendering): command buffers record nothing that is drawn, only buffer uploads and GPU
// readbacks, which run when a render context executes the buffer; passes hold their configuration. No pipeline runs
// here by itself, so beginCameraRendering is raised by nobody.
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8G8B8A8_UNorm = 8,
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        OneMinusSrcAlpha = 10,
    }

    public enum CullMode
    {
        Off = 0,
        Front = 1,
        Back = 2,
    }

    [Flags]
    public enum ClearFlag
    {
        None = 0,
        Color = 1,
        Depth = 2,
    }

    public enum RenderBufferStoreAction
    {
        Store = 0,
        DontCare = 3,
    }

    public enum DepthBits
    {
        None = 0,
        Depth32 = 32,
    }

    public class RenderPipelineAsset : ScriptableObject
    {
    }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
    }

    public class CommandBuffer : IDisposable
    {
        readonly List<Action> deferred = new List<Action>();

        internal void Run()
        {
            foreach (Action action in deferred.ToArray()) action();
        }

        public void Clear() => deferred.Clear();
        public void Dispose() => Clear();

        public void SetBufferData<T>(GraphicsBuffer buffer, List<T> data, int managedBufferStartIndex, int graphicsBufferStartIndex, int count)
            where T : struct
        {
            T[] copy = data.GetRange(managedBufferStartIndex, count).ToArray();
            deferred.Add(() => buffer.Write(new ReadOnlySpan<T>(copy), graphicsBufferStartIndex));
        }

        public void RequestAsyncReadback(Texture src, int mipIndex, Action<AsyncGPUReadbackRequest> callback)
            => deferred.Add(() => callback(AsyncGPUReadbackRequest.FromTexture(src)));

        public void RequestAsyncReadback(GraphicsBuffer src, int size, int offset, Action<AsyncGPUReadbackRequest> callback)
            => deferred.Add(() => callback(AsyncGPUReadbackRequest.FromBuffer(src, size, offset)));

        // Readbacks complete as the buffer runs, so there is never one to wait for.
        public void WaitAllAsyncReadbackRequests() { }

        // Drawing state and draws: nothing is drawn.
        public void ClearRandomWriteTargets() { }
        public void SetRandomWriteTarget(int index, GraphicsBuffer buffer) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1) { }
        public void DrawProcedural(GraphicsBuffer indexBuffer, Matrix4x4 matrix, Material material, int shaderPass,
            MeshTopology topology, int indexCount, int instanceCount = 1) { }
        public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology,
            int vertexCount, int instanceCount = 1) { }
    }

    public static class CommandBufferPool
    {
        static readonly Stack<CommandBuffer> Free = new Stack<CommandBuffer>();

        public static CommandBuffer Get() => Free.Count > 0 ? Free.Pop() : new CommandBuffer();

        public static void Release(CommandBuffer buffer)
        {
            buffer.Clear();
            Free.Push(buffer);
        }
    }

    public struct ScriptableRenderContext
    {
        /// <summary>
        /// In Unity this only schedules the buffer, which runs at ScriptableRenderContext.Submit.
        /// Here it runs the recorded uploads and readbacks at once, in the order they were
        /// recorded.
        /// </summary>
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) => commandBuffer.Run();
    }

    public class ProfilingSampler
    {
        public ProfilingSampler(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public struct ProfilingScope : IDisposable
    {
        public ProfilingScope(CommandBuffer cmd, ProfilingSampler sampler) { }
        public void Dispose() { }
    }

    public class RTHandle
    {
        internal RTHandle(RenderTexture rt)
        {
            this.rt = rt;
        }

        public RenderTexture rt { get; private set; }

        public void Release()
        {
            rt?.Release();
            rt = null;
        }
    }

    public static class RTHandles
    {
        /// <summary>
        /// colorFormat is ignored here, unlike Unity, where it sets the texture's format.
        /// </summary>
        public static RTHandle Alloc(int width, int height, int slices = 1, DepthBits depthBufferBits = DepthBits.None,
            GraphicsFormat colorFormat = GraphicsFormat.R8G8B8A8_UNorm)
            => new RTHandle(new RenderTexture(width, height, (int)depthBufferBits, Math.Max(1, slices)));
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum RenderPassEvent
    {
        BeforeRendering = 0,
        AfterRenderingSkybox = 400,
    }

    public abstract class ScriptableRenderPass
    {
        ClearFlag clearFlag;
        Color clearColor;
        RenderBufferStoreAction colorStoreAction;
        RenderBufferStoreAction depthStoreAction;
        RTHandle colorTarget;
        RTHandle depthTarget;

        public RenderPassEvent renderPassEvent { get; set; }
        protected internal ProfilingSampler profilingSampler { get; set; }

        public void ConfigureClear(ClearFlag clearFlag, Color clearColor)
        {
            this.clearFlag = clearFlag;
            this.clearColor = clearColor;
        }

        public void ConfigureColorStoreAction(RenderBufferStoreAction storeAction, uint attachmentIndex = 0) => colorStoreAction = storeAction;
        public void ConfigureDepthStoreAction(RenderBufferStoreAction storeAction) => depthStoreAction = storeAction;

        public void ConfigureTarget(RTHandle colorAttachment) => colorTarget = colorAttachment;

        public void ConfigureTarget(RTHandle colorAttachment, RTHandle depthAttachment)
        {
            colorTarget = colorAttachment;
            depthTarget = depthAttachment;
        }

        public abstract void Execute(ScriptableRenderContext context, ref RenderingData renderingData);
    }

    public class ScriptableRenderer
    {
        readonly List<ScriptableRenderPass> activePasses = new List<ScriptableRenderPass>();

        /// <summary>
        /// Nothing here runs the passes queued on the renderer or clears the list. In URP the
        /// renderer executes the queued passes for the camera and clears the list each frame.
        /// </summary>
        public void EnqueuePass(ScriptableRenderPass pass) => activePasses.Add(pass);
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public ScriptableRenderer scriptableRenderer { get; } = new ScriptableRenderer();
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            if (data == null) data = camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
            return data;
        }
    }

    public struct CameraData
    {
        public Camera camera;

        public Matrix4x4 GetViewMatrix(int viewIndex = 0) => camera.WorldToCameraMatrix();

        // Clip space is kept in the OpenGL convention, which needs no conversion for the GPU.
        public Matrix4x4 GetGPUProjectionMatrix(int viewIndex = 0) => camera.ProjectionMatrix();
    }

    public struct RenderingData
    {
        public CameraData cameraData;
    }

    public static class RenderingUtils
    {
        // Camera matrices only matter to drawing, and nothing is drawn.
        public static void SetViewAndProjectionMatrices(CommandBuffer cmd, Matrix4x4 viewMatrix, Matrix4x4 projectionMatrix,
            bool setInverseMatrices) { }
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public int msaaSampleCount { get; set; } = 1;
    }
}
