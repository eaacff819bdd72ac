/*
 * Runs GPU occlusion culling for registered culling zones. Each zone is a box of eight vertices
 * drawn into a small off-screen culling pass, and an asynchronous readback decides whether the
 * zone's renderers, behaviours and game objects are switched on or off. Registering or
 * unregistering a zone only marks the set dirty. The next pass execution sorts the zones, recounts
 * instances and start offsets per shader pass, and re-uploads vertices, the fallback mesh and
 * material data. Per camera, BeginCameraHandler enqueues the pass and CullingExecuteHandler issues
 * draws and readback requests; GpuCallback then compares the read data with the frame stamp given
 * to the material and feeds the result to the switchers. Awake picks two fallbacks once: a
 * submeshed mesh instead of procedural draws from graphics buffers, and a color texture read byte
 * by byte instead of a random-write states buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug;
using PrinoNo.CoreLib.Runtime.Patterns;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.FuncBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Constants;
using PrinoNo.RenderingLib.Runtime.Model.Utils;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.DataHolders;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Passes;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Utils;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling
{
    /// <summary>
    /// Almost all state is static and shared by static handlers, which reach the component through
    /// Instance.
    /// </summary>
    public class CullingModule : BaseGpuModule<CullingModule>
    {
        /// <summary>
        /// Clip-space multiplier used when the camera pose changed but no reset is needed; the
        /// texture-readback path uses 0.92 instead, which is closer to 1.
        /// </summary>
        private const float OffsetMultiplier = 0.7f;
        private const float OffsetMultiplierFallback = 0.92f;

        /// <summary>
        /// Pixel size of the render targets of both the culling pass and the debug pass.
        /// </summary>
        [SerializeField] private Vector2Int _renderSize = new(128, 128);

        #region UnderType
        
        /// <summary>
        /// Inclusive range of zone kinds drawn by one shader pass; UpdateInstanceCounts counts
        /// zones with Begin &lt;= kind &lt;= End.
        /// </summary>
        private readonly struct KindRange
        {
            public readonly CullingZoneKind Begin;
            public readonly CullingZoneKind End;

            public KindRange(CullingZoneKind begin, CullingZoneKind end)
            {
                Begin = begin;
                End = end;
            }
        }

        #endregion
        
            //..............................................................

        private static readonly int NumShaderPasses = EnumUtil.GetCount<ShaderPass>();
        
        /// <summary>
        /// Indexed by ShaderPass value and needs one entry per ShaderPass member, because
        /// UpdateInstanceCounts walks InstanceCountByPass (sized NumShaderPasses) and indexes this
        /// array with the same index. Ranges overlap, so one zone can be counted in several passes;
        /// the last entry spans every kind listed here.
        /// </summary>
        private static readonly KindRange[] KindRangeByPass = 
        {
            new (CullingZoneKind.Blocker, CullingZoneKind.BlockerCanBeBlocked),
            new (CullingZoneKind.BlockerCanBeBlocked, CullingZoneKind.CanBeBlockedA3),          
            new (CullingZoneKind.BlockerCanBeBlocked, CullingZoneKind.BlockerCanBeBlocked),
            new (CullingZoneKind.CanBeBlockedG0, CullingZoneKind.CanBeBlockedG3),             
            new (CullingZoneKind.CanBeBlockedB0, CullingZoneKind.CanBeBlockedB3),             
            new (CullingZoneKind.CanBeBlockedA0, CullingZoneKind.CanBeBlockedA3),             
            new (CullingZoneKind.Blocker, CullingZoneKind.CanBeBlockedA3)
        };
        
        /// <summary>
        /// Grow-only UInt16 index list for the fallback mesh: one cube per zone, each shifted by
        /// eight vertices. 16-bit indices reach at most 65536 vertices, which is 8192 zones.
        /// </summary>
        private static readonly List<UInt16> FallbackMeshIndices = new();
        
        /// <summary>
        /// One submesh per shader pass; DrawOcclusion draws submesh i with shader pass i.
        /// </summary>
        private static readonly SubMeshDescriptor[] FallbackSubMeshes = new SubMeshDescriptor[NumShaderPasses];
            
        /// <summary>
        /// Zone count per shader pass after the last rebuild. It serves as the instance count and
        /// the submesh size, and index 1 also gives the number of states read back.
        /// </summary>
        private static readonly int[] InstanceCountByPass = new int[NumShaderPasses];
        
        /// <summary>
        /// Frame stamps per instance address. Slot 0 is filled from the states buffer; slots 1 to 4
        /// come from the four byte channels of the readback texture. An entry equal to
        /// _lastFrameRequested means that address was reported in this round.
        /// </summary>
        private static readonly int[][] ReadbackLastFrames = new int[5][];
        
        /// <summary>
        /// Registered zones, sorted with CullingZoneData.Comparison on each rebuild; instance index
        /// plus pass offset resolves to a position in this list.
        /// </summary>
        private static readonly List<CullingZoneData> Zones = new();
        
        /// <summary>
        /// Entry i holds how many zones have a kind value below i + 1. GetZonesOffset picks entries
        /// from it as a pass's first zone index, and the whole array is sent to the material.
        /// </summary>
        private static readonly float[] ZonesOffsets = new float[13];
        
        /// <summary>
        /// Cached delegate, so each readback request reuses one instance instead of converting the
        /// method group again.
        /// </summary>
        private static readonly Action<AsyncGPUReadbackRequest> ActionGpuCallback = GpuCallback;
        
        /// <summary>
        /// Snapshot of SwitcherByTransform values, refreshed in HandleZonesChanged.
        /// SwitchAllToDefault and ProcessSwitchers iterate this list, so they don't see switchers
        /// added or removed since the last rebuild.
        /// </summary>
        private static readonly List<Switcher> Switchers = new();
        
        /// <summary>
        /// One switcher per zone transform; zones that share a transform are merged into it.
        /// </summary>
        private static readonly Dictionary<Transform, Switcher> SwitcherByTransform = new();
        
        /// <summary>
        /// Index count of one cube, used as the per-instance index count and to compute submesh
        /// ranges.
        /// </summary>
        private static readonly int IndicesPerZone = MeshPrimitives.CubeIndices.Length;
        
        /// <summary>
        /// Single float4 position attribute; its dimension also sets the vertices buffer stride of
        /// 16 bytes.
        /// </summary>
        private static readonly VertexAttributeDescriptor VertexAttribute = 
            new(UnityEngine.Rendering.VertexAttribute.Position, VertexAttributeFormat.Float32, 4);
        
        private static Mesh _fallbackMesh;
        /// <summary>
        /// Set in Awake when vertex shaders can't read compute buffers or the device is OpenGL ES
        /// 3; zones are then drawn from _fallbackMesh instead of graphics buffers.
        /// </summary>
        private static bool _fallbackToMeshes;
        /// <summary>
        /// Set in Awake when no random-write targets exist or on web builds; visibility is then
        /// read from the culling pass color texture instead of _statesGpuBuffer.
        /// </summary>
        private static bool _fallbackToTextureReadback;
        private static Material _material;
        private static float _offsetMultiplier;
        /// <summary>
        /// Frame number stamped into the material when a readback is requested; readback entries
        /// equal to it count as seen.
        /// </summary>
        private static int _lastFrameRequested;
        /// <summary>
        /// CPU staging of zone vertices, eight per zone of list capacity, shared by the GPU buffer
        /// upload and the fallback mesh.
        /// </summary>
        private static Vector4[] _verticesBuffer = Array.Empty<Vector4>();
        /// <summary>
        /// Byte size of the states readback: SwitchableNum ints.
        /// </summary>
        private static int _zonesStatesNumBytes;

        [SerializeField] private bool _autoActivateOcclusion;
        [SerializeField] private Shader _shaderOcclusion;
        
        //..............................................................
                
        private const MeshTopology Topology = MeshTopology.Triangles;
        private const int UavIndex = 1;
        private const int MaxCounterNonVisible = 3;
        private const int MaxZonesPerPassWebGL = 254;
        private const int StatesStride = 4;
        private const int VerticesPerZone = 8;
        private const int VerticesStride = 16;
        private const int ZoneIndexStride = 4;
        private const string FormatInstanceCount = "CullingModule, Instance Count: {0} for {1}";
        private const string FormatMessageMaxZones = "<color=red><size=14>To support WebGL, must be no more than 254 zones per pass, currently {0} for {1}</size></color>";
        private const MeshUpdateFlags UpdateFlags = MeshUpdateFlags.DontValidateIndices | MeshUpdateFlags.DontResetBoneBounds | 
                                                    MeshUpdateFlags.DontNotifyMeshUsers | MeshUpdateFlags.DontRecalculateBounds;

        /// <summary>
        /// Null until the passes are created.
        /// </summary>
        public static RenderTexture DebugTexture => _cullingPassDebug?.RenderTexture;
        
        //..............................................................

        public static void ActivateOcclusion()
        {
            IsOcclusionActive = true;
        }

        public static void DeactivateOcclusion()
        {
            // Returns every switcher to its default state first, so objects turned off by culling
            // are not left off once occlusion stops.
            SwitchAllToDefault();
            
            IsOcclusionActive = false;
        }

        public static bool IsOcclusionActive { get; private set; }
        
        //..............................................................


        //..............................................................

        public static void RegisterZone(CullingZoneData data)
        {
            // Switcher setup happens at once; the zone list is only marked dirty and is rebuilt on
            // the next culling pass execution.
            EnsureSwitcherAdded(data);
            
            Zones.Add(data);
            _zonesChanged = true;
        }
        
        //..............................................................

        public static void UnregisterZone(CullingZoneData data)
        {
            // The default state is restored before the switcher is dropped, since afterwards
            // nothing would switch these objects back.
            SwitchToDefaultIfCan(data);
            
            EnsureSwitcherRemoved(data);
            
            Zones.Remove(data);
            _zonesChanged = true;
        }
        
            //..............................................................
                        
        protected override IList<IBuffers> AllBuffers { get; } = Array.Empty<IBuffers>();

        /// <summary>
        /// Reported to BaseGpuModule; with zero zones nothing would be drawn or read back.
        /// </summary>
        protected override bool NeedGpuBuffers => IsOcclusionActive && NumZones > 0;

        private static int NumZones => Zones.Count;

        private static int NumZonesVertices => NumZones * VerticesPerZone;
        
        /// <summary>
        /// Slots of ReadbackLastFrames in use: only slot 0 for the states buffer, slots 1 to 4 (one
        /// per color channel) for texture readback.
        /// </summary>
        private static int ReadbackLastFramesBegin => _fallbackToTextureReadback ? 1 : 0;
        
        private static int ReadbackLastFramesEnd => _fallbackToTextureReadback ? 4 : 0;
        
        /// <summary>
        /// Instance count of pass 1, whose results the states buffer returns; zero makes
        /// CullingExecuteHandler skip drawing and readback entirely.
        /// </summary>
        private static int SwitchableNum => InstanceCountByPass[1];
        
            //..............................................................

        protected override void Awake()
        {
            var isOpenGlEs3 = SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES3;
            // The single '|' evaluates both operands but acts as a logical or here.
            _fallbackToMeshes = SystemInfo.maxComputeBufferInputsVertex == 0 | isOpenGlEs3;
            _fallbackToTextureReadback = SystemInfo.supportedRandomWriteTargetCount == 0 || ApplicationUtil.IsWebBuild;
            _offsetMultiplier = _fallbackToTextureReadback ? OffsetMultiplierFallback : OffsetMultiplier;

            if (_fallbackToMeshes)
            {
                // One submesh per shader pass, so each pass draws its own index range of the
                // shared mesh.
                _fallbackMesh = new Mesh { subMeshCount = NumShaderPasses };
                _fallbackMesh.MarkDynamic();
            }

            // In texture-readback mode the component disables itself, so OnEnable, and with it
            // pass creation, runs only once something enables the component again.
            enabled = !_fallbackToTextureReadback;
        }

        protected override void Start()
        {
            // The material is created here, after Awake, and every later draw and UpdateMaterial
            // call needs it.
            _material = new Material(_shaderOcclusion);
            
            if (_autoActivateOcclusion)
            {
                ActivateOcclusion();
            }
        }

        protected override void OnEnable()
        {
            CreatePasses();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Objects are restored before the passes are disposed, so nothing stays off while
            // culling is stopped.
            SwitchAllToDefault();
            DisposePasses();
        }

        protected override void ActivateGpuBuffers()
        {
            // Buffers are sized from Zones.Capacity, not Count, so they only need recreating when
            // the list grows.
            CreateStatesGpuBufferIfNeed();
            CreateVerticesGpuBufferIfNeed();
            CreateZoneIndexGpuBufferIfNeed();
            
            // Outstanding readbacks belong to the old buffers, so the count restarts;
            // _zonesChanged forces counts, vertices and material bindings to be rebuilt into the
            // new buffers on the next execution.
            _numGpuRequests = 0;
            _zonesChanged = true;
        }

        protected override void ReleaseGpuBuffers()
        {
            GraphicsBufferUtil.Release(ref _statesGpuBuffer);
            GraphicsBufferUtil.Release(ref _verticesGpuBuffer);
            GraphicsBufferUtil.Release(ref _zoneIndexGpuBuffer);
            
            _numGpuRequests = 0;
        }

        /// <summary>
        /// Start index of a pass in the sorted Zones list. Blockers and Debug start at zone 0;
        /// Visibility and VisibilityR start after zones with a kind value below 1; other passes
        /// read ZonesOffsets[(pass - 3) * 4 + 1], e.g. pass 3 reads entry 1 (kind below 2), pass 4
        /// reads entry 5 (below 6), pass 5 reads entry 9 (below 10).
        /// </summary>
        private static int GetZonesOffset(ShaderPass shaderPass)
        {
            return shaderPass switch
            {
                ShaderPass.Blockers => 0,
                ShaderPass.Debug => 0,
                ShaderPass.Visibility => (int)ZonesOffsets[0],
                ShaderPass.VisibilityR => (int)ZonesOffsets[0],
                _ => (int)ZonesOffsets[((int)shaderPass - 3) * 4 + 1]
            };
        }

        
            //..............................................................
        
        private void CreatePasses()
        {
            // The flag keeps repeated enables from creating passes twice or subscribing the camera
            // handler more than once.
            if(!_passesInitialized)
            { 
                // Color target for texture readback, depth otherwise.
                var mode = _fallbackToTextureReadback ? CullingPassMode.Color : CullingPassMode.Depth;
                _cullingPass = CreatePass(_renderSize, mode);
                _cullingPassDebug = CreatePass(_renderSize, CullingPassMode.Debug);
                _passesInitialized = true;
                
                RenderPipelineManager.beginCameraRendering += BeginCameraHandler;
            }
        }
        
            //..............................................................

        private static CullingPass CreatePass(Vector2Int renderSize, CullingPassMode mode)
        {
            // Both passes run before rendering and share one static execute handler, which
            // branches on the pass mode.
            var result = new CullingPass(RenderPassEvent.BeforeRendering, renderSize, mode);
            
            result.OnExecute += CullingExecuteHandler;
            
            return result;
        }

            //..............................................................

        private void DisposePasses()
        {
            if (_passesInitialized)
            {
                DisposePass(ref _cullingPass);
                DisposePass(ref _cullingPassDebug);
                
                _passesInitialized = false;
                RenderPipelineManager.beginCameraRendering -= BeginCameraHandler;
            }
        }
        
            //..............................................................

        private static void DisposePass(ref CullingPass pass)
        {
            // The handler is removed and the field is cleared, so a later CreatePasses starts from
            // nothing.
            pass.OnExecute -= CullingExecuteHandler;
            
            pass.Dispose();
            
            pass = null;
        }
        
            //..............................................................

        private static CullingPass _cullingPass;
        private static CullingPass _cullingPassDebug;
        private static bool _passesInitialized;

        
            //..............................................................

        private void BeginCameraHandler(ScriptableRenderContext context, Camera cam)
        {
            // Lets the base class create or release buffers before the check below; passes are
            // enqueued per camera only when buffers exist and zones are registered.
            EnsureGpuBuffers();
            
            if (Instance!.GpuBuffersExist && NumZones > 0)
            {
                var renderer = cam.GetUniversalAdditionalCameraData().scriptableRenderer;
                renderer.EnqueuePass(_cullingPass);
                
                // The debug pass is added only when both debug flags are on.
                if (DebugModule.ShowDebugViews && DebugModule.UseSpecialDebug)
                {
                    renderer.EnqueuePass(_cullingPassDebug);
                }
            }
        }

        /// <summary>
        /// Readback requests not yet completed; a new request is issued only when this is zero or a
        /// reset is needed.
        /// </summary>
        private static int _numGpuRequests;
        
        private static void CullingExecuteHandler(CommandBuffer cmd, Camera cam, CullingPassMode mode)
        {
            // Must be read before EnsureZonesActuality clears _zonesChanged. Zone changes, FOV
            // changes and teleports make earlier results invalid.
            var needResetGpuDataReading = _zonesChanged || CamerasModule.WasFovChanged(cam) || CamerasModule.WasTeleport(cam);
            // The reduced clip-space multiplier is used only for ordinary pose changes, never on a
            // reset frame.
            var useOffset = !needResetGpuDataReading && CamerasModule.WasPoseChanged(cam);

            // True when no readback is in flight or on a reset; otherwise this frame draws but
            // requests no new data.
            var waitAllAsync = _numGpuRequests == 0 | needResetGpuDataReading;
            
            // Rebuilds zone data before any draw uses counts, offsets or buffers.
            EnsureZonesActuality();
            
            if (mode == CullingPassMode.Debug)
            {
                DrawDebug(cmd);
                return;
            }
            
            // Without zones in pass 1 nothing is drawn or read back, in either readback mode.
            if (SwitchableNum > 0)
            {
                BeginRandomWrite(cmd);
                UpdateMaterial(useOffset);
                DrawOcclusion(cmd);
                
                if (waitAllAsync)
                {
                    // Stamp shared with the GPU and compared with readback data in
                    // ProcessReadbackLastFrames.
                    _lastFrameRequested = Time.frameCount;
                    _material.SetInteger(ShadersProperties.IdLastFrame, _lastFrameRequested);
                    // needResetGpuDataReading goes into the waitAllAsync parameter, so the command
                    // buffer waits for pending readbacks only on a reset.
                    RequestGpuReadback(cmd, needResetGpuDataReading);
                }
                
                EndRandomWrite(cmd);
            }
        }

        private static void BeginRandomWrite(CommandBuffer cmd)
        {
            // The states buffer is bound as random-write target at slot UavIndex only on the
            // buffer path; clearing first drops earlier bindings.
            if (!_fallbackToTextureReadback)
            {
                cmd.ClearRandomWriteTargets();
                cmd.SetRandomWriteTarget(UavIndex, _statesGpuBuffer);
            }
        }

        private static void EndRandomWrite(CommandBuffer cmd)
        {
            if (!_fallbackToTextureReadback)
            {
                cmd.ClearRandomWriteTargets();
            }
        }

        private static void UpdateMaterial(bool useOffset)
        {
            // Example: the texture path with a pose change gives 0.92, the buffer path 0.7, and
            // every other case gives 1.
            var multiplier = useOffset ? _offsetMultiplier : 1;
            _material.SetFloat(ShadersProperties.IdClipSpaceMultiplier, multiplier);
        }

        private static void DrawDebug(CommandBuffer cmd)
        {
            DrawOcclusion(cmd, ShaderPass.Debug);
        }

        private static void DrawOcclusion(CommandBuffer cmd)
        {
            DrawOcclusion(cmd, ShaderPass.Blockers);
            
            // Buffer mode draws Blockers and then pass 1; texture mode draws Blockers and then
            // passes 2 through 5.
            var first = _fallbackToTextureReadback ? 2 : 1;
            var last = _fallbackToTextureReadback ? 5 : 1;
            for (var pass = (ShaderPass)first; pass <= (ShaderPass)last; pass++)
            {
                DrawOcclusion(cmd, pass);
            }
        }

        private static void DrawOcclusion(CommandBuffer cmd, ShaderPass shaderPass)
        {
            var pass = (int)shaderPass;
            var count = InstanceCountByPass[pass];
            
            // A pass with no zones is skipped.
            if (count > 0)
            {
                if (_fallbackToMeshes)
                {
                    // Mesh path: submesh index equals shader pass index, and the submesh range
                    // already selects the pass's zones.
                    cmd.DrawMesh(_fallbackMesh, Matrix4x4.identity, _material, pass, pass);
                }
                else
                {
                    // Procedural path: one cube's indices are drawn count times. The call passes
                    // no starting zone; the pass offset reaches the GPU only through the zones
                    // offsets array bound in UpdateMaterial.
                    var indexCount = IndicesPerZone;
                    cmd.DrawProcedural(_zoneIndexGpuBuffer, Matrix4x4.identity, _material, pass, Topology, indexCount, count);
                }
            }
        }

        private static void RequestGpuReadback(CommandBuffer cmd, bool waitAllAsync)
        {
            // Counted before the request, so the decrement in GpuCallback pairs with it.
            _numGpuRequests++;
            
            RequestGpuReadback(cmd);
            
            if (waitAllAsync)
            {
                // On a reset, the command buffer waits for all pending readbacks, this one
                // included.
                cmd.WaitAllAsyncReadbackRequests();
            }
        }

        private static void RequestGpuReadback(CommandBuffer cmd)
        {
            if (_fallbackToTextureReadback)
            {
                // Reads back mip 0 of the culling pass color target.
                cmd.RequestAsyncReadback(_cullingPass.RenderTexture, 0, ActionGpuCallback);
            }
            else
            {
                // Only the first _zonesStatesNumBytes, that is SwitchableNum ints, of the states
                // buffer are read.
                cmd.RequestAsyncReadback(_statesGpuBuffer, _zonesStatesNumBytes, 0, ActionGpuCallback);
            }
        }
        
        private static void GpuCallback(AsyncGPUReadbackRequest request)
        {
            // Clamped at zero, e.g. when ReleaseGpuBuffers reset the count while requests were
            // still pending.
            _numGpuRequests--;
            _numGpuRequests = _numGpuRequests < 0 ? 0 : _numGpuRequests;
            
            // Results are used only from the last outstanding request, and only while buffers
            // exist and pass 1 has zones; dropped results still decrement the counter.
            if (request.done && !request.hasError && Instance!.GpuBuffersExist && _numGpuRequests == 0 && SwitchableNum > 0)
            {
                HandleGpuCallback(request);
            }
        }

        private static void HandleGpuCallback(AsyncGPUReadbackRequest request)
        {
            if (_fallbackToTextureReadback)
            {
                HandleGpuTextureCallback(request);
            }
            else
            {
                HandleGpuDataCallback(request);
            }
            
            // Both paths fill ReadbackLastFrames first; counters are reset there before the
            // switchers read and advance them.
            ProcessReadbackLastFrames();
            ProcessSwitchers();
        }

        private static void HandleGpuDataCallback(AsyncGPUReadbackRequest request)
        {
            var dataInt = request.GetData<int>();
            
            var statesNum = SwitchableNum;
            // If the zone set changed since the request, the lengths differ and this round keeps
            // the previous stamps.
            if (dataInt.Length == statesNum)
            {
                unsafe
                {
                    var sourcePtr = NativeArrayUnsafeUtility.GetUnsafeReadOnlyPtr(dataInt);
                    fixed (void* targetPtr = ReadbackLastFrames[0])
                    {
                        // Copies straight into slot 0, which UpdateReadbackCollections sized to at
                        // least Zones.Capacity ints.
                        UnsafeUtility.MemCpy(targetPtr, sourcePtr, sizeof(int) * statesNum);
                    }
                }
            }
        }

        private static void HandleGpuTextureCallback(AsyncGPUReadbackRequest request)
        {
            var dataByte = request.GetData<byte>();
            unsafe
            {
                var sourcePtr = (byte*)NativeArrayUnsafeUtility.GetUnsafeReadOnlyPtr(dataByte);
                
                var allBytes = dataByte.Length;
                // Each pixel is four bytes. A byte's channel (index % 4) selects slot 1 to 4, and
                // its value is the instance address. Example: byte 6 with value 3 is channel 2, so
                // ReadbackLastFrames[3][3] gets the frame stamp. Value 0 lands in entry 0, which
                // ProcessReadbackLastFrames never reads because addresses start at 1.
                for (var index = 0; index < allBytes; index++)
                {
                    var value = sourcePtr[index];

                    var shaderPassIndex = index % sizeof(int);
                    ReadbackLastFrames[1 + shaderPassIndex][value] = _lastFrameRequested;
                }
            }
        }
        
            //..............................................................
            
        private static void ProcessReadbackLastFrames()
        {   
            // Slot s maps to shader pass s + 1: slot 0 gives pass 1 in buffer mode, and slots 1 to
            // 4 give passes 2 to 5 in texture mode, matching the passes DrawOcclusion draws.
            for (var shaderPassIndexInternal = ReadbackLastFramesBegin; shaderPassIndexInternal <= ReadbackLastFramesEnd; shaderPassIndexInternal++)
            {
                var dataInt = ReadbackLastFrames[shaderPassIndexInternal];

                var shaderPass = (ShaderPass)(1 + shaderPassIndexInternal);
                var count = InstanceCountByPass[(int)shaderPass];
                var offset = GetZonesOffset(shaderPass);
                var numZones = NumZones;
                for (var instanceIndex = 0; instanceIndex < count; instanceIndex++)
                {
                    // Texture addresses are shifted by one; buffer entries are not.
                    var addr = _fallbackToTextureReadback ? instanceIndex + 1 : instanceIndex;
                    if (dataInt[addr] == _lastFrameRequested)
                    {
                        // Instance index plus pass offset gives the position in the sorted Zones;
                        // the bounds check skips indexes outside the current list.
                        var zoneIndex = instanceIndex + offset;
                        if (zoneIndex >= 0 && zoneIndex < numZones)
                        {
                            // A seen zone restarts its non-visible count; ProcessSwitchers runs
                            // right after.
                            Zones[zoneIndex].CounterNonVisible = 0;
                        }
                    }
                }
            }
        }
        
            //..............................................................

        private sealed class Switcher
        {
            /// <summary>
            /// A switcher toggles the objects of all zones that share one transform: their listed
            /// behaviours and game objects, plus every renderer under the transform, inactive ones
            /// included.
            /// </summary>
            private readonly List<Behaviour> _behavioursToSwitch = new();
            private readonly List<GameObject> _gameObjectsToSwitch = new();
            private readonly List<CullingZoneData> _relatedZones = new();
            private readonly List<Renderer> _renderers = new();
            
            private bool _defaultState;
            private bool _lastState;

            public void Init(CullingZoneData data, bool defaultState)
            {
                // Renderers are gathered only here, from the first zone; merged zones add their
                // behaviour and object lists but no renderers.
                _lastState = _defaultState = defaultState;
                data._transform.GetComponentsInChildren(true, _renderers);

                MergeWith(data);
            }

            public void MergeWith(CullingZoneData data)
            {
                _behavioursToSwitch.AddRange(data._behavioursToSwitch);
                _gameObjectsToSwitch.AddRange(data._gameObjectsToSwitch);
                _relatedZones.Add(data);
            }

            public void ProcessZonesState()
            {
                // On if any related zone's counter is below MaxCounterNonVisible; every counter
                // then advances. Trace: a seen zone gets 0, stays on and becomes 1; the next
                // unseen rounds give 1 (on, then 2), 2 (on, then 3), 3 (off). Objects therefore
                // turn off on the third straight readback without being seen.
                var state = false;
                
                foreach (var zone in _relatedZones)
                {
                    if (zone.CounterNonVisible < MaxCounterNonVisible)
                    {
                        state = true;
                    }
                    
                    zone.CounterNonVisible++;
                }

                EnsureState(state);
            }

            public void SwitchToDefault() => EnsureState(_defaultState);

            private void EnsureState(bool state)
            {
                // State is applied only on a transition, so a steady state makes no component
                // writes.
                if (_lastState != state)
                {
                    _lastState = state;
                    ApplyState();
                }
            }

            private void ApplyState()
            {
                foreach (var behaviour in _behavioursToSwitch)
                {
                    behaviour.enabled = _lastState;
                }
                foreach (var gameObject in _gameObjectsToSwitch)
                {
                    gameObject.SetActive(_lastState);
                }
                foreach (var renderer in _renderers)
                {
                    renderer.enabled = _lastState;
                }
            }
        }
        
            //..............................................................

        private static void EnsureSwitcherAdded(CullingZoneData data)
        {
            // Only zones accepted by CullingZoneData.FuncAllVisibility get a switcher; other zones
            // are never toggled.
            if (CullingZoneData.FuncAllVisibility(data))
            {
                // Default state true: switching to default turns the objects back on.
                AddOrMerge(data, true);
            }
        }

        private static void AddOrMerge(CullingZoneData data, bool defaultState)
        {
            if (SwitcherByTransform.TryGetValue(data._transform, out var switcher))
            {
                switcher.MergeWith(data);
            }
            else
            {
                switcher = new Switcher();
                switcher.Init(data, defaultState);
                SwitcherByTransform[data._transform] = switcher;
            }
        }

        private static void EnsureSwitcherRemoved(CullingZoneData data)
        {
            // Removes the transform's entry; the Switchers snapshot loses it at the next rebuild.
            SwitcherByTransform.Remove(data._transform);
        }

        private static void SwitchAllToDefault()
        {
            foreach (var switcher in Switchers)
            {
                switcher.SwitchToDefault();
            }
        }

        private static void SwitchToDefaultIfCan(CullingZoneData data)
        {
            if (SwitcherByTransform.TryGetValue(data._transform, out var switcher))
            {
                switcher.SwitchToDefault();
            }
        }

        private static void UpdateSwitchers()
        {
            // Replaces the snapshot with the current dictionary values after each zone rebuild.
            CollectionsUtil.ReplaceWith(Switchers, SwitcherByTransform.Values);
        }

        private static void ProcessSwitchers()
        {
            foreach (var switcher in Switchers)
            {
                switcher.ProcessZonesState();
            }
        }
        
            //..............................................................
            
        private static bool _zonesChanged;

        /// <summary>
        /// Runs only after the zone set changed. CPU arrays and GPU buffers are reallocated only
        /// when the list capacity grew past the last seen value; e.g. with List doubling, 5 zones
        /// give capacity 8, which means room for 8 zones and 64 vertices.
        /// </summary>
        private static void EnsureZonesActuality()
        {
            if (_zonesChanged)
            {
                if (_lastZonesCapacity < Zones.Capacity)
                {
                    UpdateZonesCollections();
                    _lastZonesCapacity = Zones.Capacity;
                }

                // Counts, offsets and data are rebuilt on every change, even when the capacity
                // stays the same.
                HandleZonesChanged();
            }
        }

        private static void UpdateZonesCollections()
        {
            var newCapacity = Zones.Capacity;
            var newVerticesCapacity = VerticesPerZone * newCapacity;

            // Grows only: eight vertices per zone of capacity.
            CollectionsUtil.EnsureMinSize(ref _verticesBuffer, newVerticesCapacity);
            UpdateReadbackCollections(newCapacity);
            
            // GPU buffers are recreated at the new size; the zone index buffer doesn't depend on
            // the zone count and is kept.
            CreateStatesGpuBufferIfNeed();
            CreateVerticesGpuBufferIfNeed();
        }

        private static int _lastZonesCapacity;

        private static void UpdateReadbackCollections(int capacity)
        {
            // Texture mode needs one more entry because addresses start at 1; e.g. capacity 8
            // gives arrays of 9 ints.
            var newCapacity = _fallbackToTextureReadback ? capacity + 1 : capacity;
            for (var index = ReadbackLastFramesBegin; index <= ReadbackLastFramesEnd; index++)
            {
                var dataInt = ReadbackLastFrames[index];
                
                CollectionsUtil.EnsureMinSize(ref dataInt, newCapacity);
                
                ReadbackLastFrames[index] = dataInt;
            }
        }
        
        /// <summary>
        /// States: one int per zone of capacity, written through the random-write slot and read
        /// back. Vertices: one float4 per vertex. Zone index: a single cube's indices shared by
        /// every instance.
        /// </summary>
        private static GraphicsBuffer _statesGpuBuffer;
        private static GraphicsBuffer _verticesGpuBuffer;
        private static GraphicsBuffer _zoneIndexGpuBuffer;
        
        private static void CreateStatesGpuBufferIfNeed()
        {
            if (!_fallbackToTextureReadback)
            {
                var capacity = Zones.Capacity;
                
                // The old buffer is disposed without copying; UpdateMaterial binds the new one
                // during the rebuild that follows.
                _statesGpuBuffer?.Dispose();
                _statesGpuBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Structured, capacity, sizeof(int));
            }
        }

        private static void CreateVerticesGpuBufferIfNeed()
        {
            if (!_fallbackToMeshes)
            {
                // Example: capacity 16 gives 128 vertices of 16 bytes, 2048 bytes in all.
                var capacity = VerticesPerZone * Zones.Capacity;
                    
                _verticesGpuBuffer?.Dispose();
                _verticesGpuBuffer = 
                    new GraphicsBuffer(GraphicsBuffer.Target.Structured, capacity, VertexAttribute.dimension * sizeof(float));
            }
        }

        private static void CreateZoneIndexGpuBufferIfNeed()
        {
            if (!_fallbackToMeshes)
            {
                var indices = MeshPrimitives.CubeIndices;
                var numIndices = indices.Length;
                
                _zoneIndexGpuBuffer?.Dispose();
                // An index target with a 4-byte stride, so the indices are 32-bit.
                _zoneIndexGpuBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Index, numIndices, sizeof(int));
                _zoneIndexGpuBuffer.SetData(indices);
            }
        }

        private static void HandleZonesChanged()
        {
            // Cleared first. Offsets computed below treat each pass's zones as one contiguous run
            // starting at its offset, which holds only if Comparison orders zones by kind.
            _zonesChanged = false;

            Zones.Sort(CullingZoneData.Comparison);
            
            // Order matters: counts and offsets feed the submesh ranges and the material array,
            // and vertices must be in _verticesBuffer before the fallback mesh copies them.
            UpdateValues();

            UpdateZonesVertices();
            UpdateFallbackMeshIfNeed();
            UpdateMaterial();
            UpdateSwitchers();
        }

        private static void UpdateValues()
        {
            UpdateInstanceCounts();
            UpdateZonesOffsets();
            
            // The readback size follows the count of pass 1.
            _zonesStatesNumBytes = InstanceCountByPass[1] * sizeof(int);
        }

        private static void UpdateInstanceCounts()
        {
            for (var index = 0; index < InstanceCountByPass.Length; index++)
            {
                var range = KindRangeByPass[index];
                // Inclusive range; e.g. the range at index 2 holds a single kind.
                var count = Zones.Count(zone => zone._kind >= range.Begin && zone._kind <= range.End);
                InstanceCountByPass[index] = count;

                ValidateInstanceCount(count, (ShaderPass) index);
            }
        }
        
        private static void ValidateInstanceCount(int count, ShaderPass shaderPass)
        {
        }

        private static void UpdateZonesOffsets()
        {
            for (var index = 0; index < ZonesOffsets.Length; index++)
            {
                // Entry i counts zones with a kind value below i + 1. Example with kind values [0,
                // 0, 2, 3]: entry 0 = 2, entry 1 = 2, entry 2 = 3, and entry 3 and all later
                // entries = 4.
                var zoneKind = (CullingZoneKind)(1 + index);
                
                ZonesOffsets[index] = Zones.Count(zone => zone._kind < zoneKind);
            }
        }

        private static void UpdateZonesVertices()
        {
            for (var zoneIndex = 0; zoneIndex < NumZones; zoneIndex++)
            {
                // Zone i writes vertices i * 8 to i * 8 + 7 of the staging array.
                CullingUtil.UpdateVertices(Zones[zoneIndex], _verticesBuffer, zoneIndex * VerticesPerZone);
            }
            
            if (!_fallbackToMeshes)
            {
                // Uploads only the used part: NumZones * 8 vertices.
                _verticesGpuBuffer.SetData(_verticesBuffer, 0, 0, NumZonesVertices);
            }
        }

        private static void UpdateFallbackMeshIfNeed()
        {
            if (_fallbackToMeshes)
            {
                UpdateFallbackMesh();
            }
        }

        private static void UpdateFallbackMesh()
        {
            var numIndices = NumZones * IndicesPerZone;
            
            EnsureFallbackMeshIndices(numIndices);

            EnsureFallbackMeshBuffers(numIndices);

            EnsureFallbackSubMeshes();
        }

        private static void EnsureFallbackMeshIndices(int numIndices)
        {
            while (FallbackMeshIndices.Count < numIndices)
            {
                // Each appended cube is shifted by eight vertices for each cube already present:
                // Count = k * IndicesPerZone gives offset 8k.
                var offset = VerticesPerZone * FallbackMeshIndices.Count / IndicesPerZone;
                foreach (var cubeIndex in MeshPrimitives.CubeIndices)
                {
                    FallbackMeshIndices.Add((UInt16) (cubeIndex + offset));
                }
            }
        }
        
        private static void EnsureFallbackMeshBuffers(int numIndices)
        {
            // Vertex data comes from the same staging array the procedural path uploads;
            // UpdateFlags skips index validation, bounds recalculation and notifying mesh users.
            _fallbackMesh.SetVertexBufferParams(NumZonesVertices, VertexAttribute);
            _fallbackMesh.SetVertexBufferData(_verticesBuffer, 0, 0, NumZonesVertices, 0, UpdateFlags);

            // 16-bit indices, matching FallbackMeshIndices.
            _fallbackMesh.SetIndexBufferParams(numIndices, IndexFormat.UInt16);
            _fallbackMesh.SetIndexBufferData(FallbackMeshIndices, 0, 0, numIndices, UpdateFlags);
        }

        private static void EnsureFallbackSubMeshes()
        {
            // Builds one submesh per pass for passes 0 through 6. Example: offset 3 and count 2
            // give a submesh that starts at index 3 * IndicesPerZone and spans 2 * IndicesPerZone
            // indices.
            for (var shaderPass = ShaderPass.Blockers; (int)shaderPass <= 6; shaderPass++)
            {
                var offset = GetZonesOffset(shaderPass);
                var pass = (int)shaderPass;
                var count = InstanceCountByPass[pass];
                var firstIndex = offset * IndicesPerZone;
                var indexCount = count * IndicesPerZone;
                
                FallbackSubMeshes[pass] = new SubMeshDescriptor(firstIndex, indexCount, Topology);
            }

            _fallbackMesh.SetSubMeshes(FallbackSubMeshes, UpdateFlags);
        }

        /// <summary>
        /// Offsets are sent as floats on each rebuild, and the buffers are bound again since
        /// capacity growth may have replaced them.
        /// </summary>
        private static void UpdateMaterial()
        {
            _material.SetFloatArray(ShadersProperties.IdZonesOffsets, ZonesOffsets);

            if (!_fallbackToTextureReadback)
            {
                _material.SetBuffer(ShadersProperties.IdStatesBuffer, _statesGpuBuffer);
            }
            if (!_fallbackToMeshes)
            {
                _material.SetBuffer(ShadersProperties.IdVerticesBuffer, _verticesGpuBuffer);
            }
        }
    }
}
