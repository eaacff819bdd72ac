/*
 * Renders GPU billboards from shared buffers: an atlas contributes fragments, vertices and a
 * material, and a group that names the atlas by hash is either activated at once or queued until
 * that atlas arrives. Activating a group writes one state record, any custom fragments and one
 * triangle record per mesh triangle into the static buffers. Each camera enqueues a dispatch pass
 * whose handler refreshes due dynamic states, syncs the buffers, then draws every atlas
 * procedurally. All registration data is static, so it is shared by whichever instance is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Constants;
using PrinoNo.RenderingLib.Runtime.Model.Passes;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards
{
    /// <summary>
    /// Runs in edit mode as well; PassExecuteHandler draws there even when GPU buffers are not
    /// reported as existing.
    /// </summary>
    [ExecuteAlways]
    public class BillboardsModule : BaseGpuModule<BillboardsModule>
    {
        /// <summary>
        /// Threshold on the squared-speed measure in GetState; with a 3 s interval the divisor is
        /// 81, so a 100-unit jump gives 10000 / 81 ≈ 123 and snaps instead of blending.
        /// </summary>
        private const int MaxSqrSpeed = 100;
        private const int ShaderPass = 0;
        /// <summary>
        /// Vertices per procedural instance: each instance drawn is one triangle.
        /// </summary>
        private const int VertexCount = 3;
        
        private static readonly Buffers<BillboardFrag> BuffersFrag =
            new Buffers<BillboardFrag>(ShadersProperties.IdBillboardFragBuffer, 14 * 16, BuffersMode.FreeSpace, 1024);
        
        private static readonly Buffers<BillboardState> BuffersState =
            new Buffers<BillboardState>(ShadersProperties.IdBillboardStateBuffer, 3 * 16, BuffersMode.FreeSpace, 1024);

        private static readonly Buffers<BillboardTriangle> BuffersTriangle =
            new Buffers<BillboardTriangle>(ShadersProperties.IdBillboardTriangleBuffer, 3 * 4, BuffersMode.Default, 1024);

        private static readonly Buffers<BillboardVert> BuffersVert =
            new Buffers<BillboardVert>(ShadersProperties.IdBillboardVertBuffer, 5 * 4, BuffersMode.FreeSpace, 1024);

        private static readonly Matrix4x4 Matrix = Matrix4x4.identity;
        
        /// <summary>
        /// Parallel to AtlasesIdHashes: index i names the same atlas in both, and DrawBillboards
        /// uses that index.
        /// </summary>
        private static readonly List<BillboardAtlasData> Atlases = new List<BillboardAtlasData>();
        private static readonly List<int> AtlasesIdHashes = new List<int>();
        private static readonly List<BillboardGroupData> DynamicBillboardGroups = new List<BillboardGroupData>();
        /// <summary>
        /// Groups whose atlas is not yet registered, keyed by atlas hash and flushed by
        /// ActivateWaiting.
        /// </summary>
        private static readonly Dictionary<int, List<BillboardGroupData>> WaitingAtlasByIdHash = new Dictionary<int, List<BillboardGroupData>>();
        /// <summary>
        /// Scratch list for AddTriangles, cleared after each copy into BuffersTriangle.
        /// </summary>
        private static readonly List<BillboardTriangle> TrianglesBuffer = new List<BillboardTriangle>();
        
        private DispatchPass _dispatchPass;
        
        protected override IList<IBuffers> AllBuffers { get; } = new List<IBuffers>
        {
            BuffersFrag,
            BuffersState,
            BuffersTriangle,
            BuffersVert,
        };
        protected override bool NeedGpuBuffers => true;

        /// <summary>
        /// Registers an atlas once per hash, and a repeated hash is ignored. Queued groups are
        /// activated only after the atlas's fragment and vertex ranges exist, since their triangles
        /// index into them.
        /// </summary>
        public static void Activate(BillboardAtlasData data)
        {
            int atlasIdHash = data._atlasIdHash;
            
            if (!HasAtlas(atlasIdHash))
            {
                ActivateAtlas(atlasIdHash, data);
                ActivateWaiting(atlasIdHash);
            }
        }

        public static void Activate(BillboardGroupData data)
        {
            if (HasAtlas(data._atlasIdHash))
            {
                ActivateGroup(data);
            }
            else
            {
                AddToWaiting(data);
            }
        }

        /// <summary>
        /// A waiting group only leaves its queue; any other group, even an inactive one, goes
        /// through DeactivateGroup, which skips ranges that are missing.
        /// </summary>
        public static void Deactivate(BillboardGroupData data)
        {
            if (data.Activation == BillboardGroupData.ActivationState.WaitingAtlas)
            {
                GetWaiting(data._atlasIdHash).Remove(data);
            }
            else
            {
                DeactivateGroup(data);
            }
            
            data.Activation = BillboardGroupData.ActivationState.Inactive;
        }

        protected override void Awake()
        {
            // The module stays disabled without compute shader support and on Android, so its pass
            // is never registered there.
            enabled = SystemInfo.supportsComputeShaders && !ApplicationUtil.IsAndroid;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _dispatchPass = new DispatchPass(RenderPassEvent.AfterRenderingSkybox + 50);
            _dispatchPass.OnExecute += PassExecuteHandler;
            
            RenderPipelineManager.beginCameraRendering += BeginCameraHandler;
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            // The pass is null only if OnEnable never ran, in which case neither handler was
            // subscribed.
            if (_dispatchPass != null)
            { 
                _dispatchPass.OnExecute -= PassExecuteHandler;
                RenderPipelineManager.beginCameraRendering -= BeginCameraHandler;
            }
        }
        
        private void BeginCameraHandler(ScriptableRenderContext context, Camera cam)
        {
            // Enqueued for every camera as it begins rendering, so each camera runs its own
            // dispatch.
            cam.GetUniversalAdditionalCameraData()
               .scriptableRenderer.EnqueuePass(_dispatchPass);
        }

        private void PassExecuteHandler(CommandBuffer cmd)
        {
            // States are refreshed first so this frame's state changes are already in BuffersState
            // when SyncToGpu runs.
            SyncStates();
            SyncToGpu(cmd);

            if (GpuBuffersExist || !Application.isPlaying)
            {
                DrawBillboards(cmd);
            }
        }

        private static void ActivateAtlas(int atlasIdHash, BillboardAtlasData data)
        {
            Atlases.Add(data);
            AtlasesIdHashes.Add(atlasIdHash);
            
            data.ReferenceFrag = BuffersFrag.AddRange(data._frags);
            data.ReferenceVert = BuffersVert.AddRange(data._vertices);
            
            Instance.AddMaterial(data._material);
        }

        private static void ActivateGroup(BillboardGroupData data)
        { 
            BillboardAtlasData atlas = GetAtlas(data._atlasIdHash);
            
            // State and custom fragment ranges are allocated before AddTriangles because it reads
            // their start indices.
            data.Activation = BillboardGroupData.ActivationState.Active;
            data.ReferenceState = BuffersState.Add(InitState(data));
            
            if (data.HasCustomFrags)
            {
                data.ReferenceCustomFrag = BuffersFrag.AddRange(data._customFrags);
            }

            AddToDynamicIfNeed(data);
            AddTriangles(data, atlas);
        }

        private static void AddToDynamicIfNeed(BillboardGroupData data)
        {
            if (data._isDynamic)
            {
                // Staggers the first refresh anywhere up to one interval ahead, so groups
                // activated together do not all update on the same frame.
                data.UpdateTimeNext = Time.time + Random.Range(0, data._updateInterval);
                DynamicBillboardGroups.Add(data);
            }
        }

        private static void AddTriangles(BillboardGroupData data, BillboardAtlasData atlas)
        {
            uint refFrag = (uint) atlas.ReferenceFrag.Start;
            uint refCustomFrag = (uint) (data.HasCustomFrags ? data.ReferenceCustomFrag.Start : 0);
            uint refState = (uint) data.ReferenceState.Start;
            uint refVert = (uint) atlas.ReferenceVert.Start;

            foreach (var part in data._parts)
            {
                // Example: atlas fragments start at 100 and _indexFrag is 2, giving 102; a part
                // with _useOwnFrag uses the group's custom range instead, or 0 when the group has
                // none.
                uint indexFrag = part._indexFrag + (part._useOwnFrag ? refCustomFrag : refFrag);
                var meshInfo = atlas._meshes[part._indexMesh];
                uint numTriangles = meshInfo._numTriangles;
                // With _verticesOffset 10, vertex start 500 and a shift of 3, triangles 0, 1 and 2
                // get IndexVert 510, 513 and 516.
                uint indexVertPart = meshInfo._verticesOffset + refVert;

                for (int i = 0; i < numTriangles; i++)
                {
                    TrianglesBuffer.Add(new BillboardTriangle
                    {
                        IndexFrag = indexFrag,
                        IndexState = refState,
                        IndexVert = (uint) (indexVertPart + i * atlas._verticesShiftPerTriangle),
                    });
                }
            }
            
            // All of the group's triangles go in as one range, kept on the group so
            // DeactivateGroup can remove it.
            data.ReferenceTriangle = BuffersTriangle.AddRange(TrianglesBuffer);
            TrianglesBuffer.Clear();
        }

        private static void ActivateWaiting(int atlasIdHash)
        {
            List<BillboardGroupData> waiting = GetWaiting(atlasIdHash);
            
            foreach (var data in waiting)
            {
                ActivateGroup(data);
            }
            
            waiting.Clear();
        }

        private static void AddToWaiting(BillboardGroupData data)
        {
            GetWaiting(data._atlasIdHash).Add(data);
            data.Activation = BillboardGroupData.ActivationState.WaitingAtlas;
        }

        private static void DeactivateGroup(BillboardGroupData data)
        {
            if (data.ReferenceState != null)
                BuffersState.Remove(data.ReferenceState);

            if (data.HasCustomFrags && data.ReferenceCustomFrag != null)
                BuffersFrag.Remove(data.ReferenceCustomFrag);

            if (data.ReferenceTriangle != null)
                BuffersTriangle.Remove(data.ReferenceTriangle);

            if (data._isDynamic)
                DynamicBillboardGroups.Remove(data);
        }

        private static BillboardAtlasData GetAtlas(int atlasIdHash)
        {
            // IndexOf returns -1 for an unknown hash, which makes the indexer throw; callers reach
            // this only after HasAtlas is true or right after ActivateAtlas.
            int index = AtlasesIdHashes.IndexOf(atlasIdHash);
            
            return Atlases[index];
        }

        private static List<BillboardGroupData> GetWaiting(int atlasIdHash) =>
            CollectionsUtil.GetOrAddNew(atlasIdHash, WaitingAtlasByIdHash);

        private static bool HasAtlas(int atlasIdHash) => AtlasesIdHashes.Contains(atlasIdHash);

        private static BillboardState InitState(BillboardGroupData data)
        {
            var position = data._transform.position;
            var forward = data._transform.forward;
            float time = Time.time;

            // Begin and end share the current position over a one-second span ending now, so the
            // first GetState lerp lands on that position.
            return new BillboardState
            {
                Forward = forward,
                PositionBegin = position,
                PositionEnd = position,
                TimeBegin = time - 1,
                TimeEnd = time,
                State = data._state,
            };
        }

        private static void SyncStates()
        {
            float time = Time.time;
            
            // Only dynamic groups are refreshed; static groups keep their initial state until
            // deactivated.
            foreach (var data in DynamicBillboardGroups)
            {
                if (time >= data.UpdateTimeNext)
                {
                    RangeReference reference = data.ReferenceState;
                    var prev = BuffersState.Get(reference);
                    var state = GetState(prev, data, time);

                    BuffersState.Change(reference, state);
                    data.UpdateTimeNext = time + data._updateInterval;
                }
            }
        }

        private static BillboardState GetState(BillboardState prev, BillboardGroupData data, float time)
        {
            var position = data._transform.position;
            var forward = data._transform.forward;

            // Fraction of the previous span elapsed: a span from 10 to 13 read at time 13 gives 1.
            // Vector3.Lerp clamps, so a late frame at 14.5 also yields the end position; Epsilon
            // keeps the divisor non-zero for a zero interval.
            float lerp = (time - prev.TimeBegin) / Mathf.Abs(Mathf.Epsilon + prev.TimeEnd - prev.TimeBegin);
            var positionLerp = Vector3.Lerp(prev.PositionBegin, prev.PositionEnd, lerp);
            float intervalSqr = data._updateInterval * data._updateInterval;
            float currentSqrSpeed = (position - positionLerp).sqrMagnitude / (intervalSqr * intervalSqr);
            uint state = data._state;

            // Blends from the position interpolated along the previous span unless the billboard
            // moved too fast or its state value changed, in which case it starts from the new
            // position.
            var positionBegin = currentSqrSpeed > MaxSqrSpeed || prev.State != state
                ? position 
                : positionLerp;

            return new BillboardState
            {
                Forward = forward,
                PositionBegin = positionBegin,
                PositionEnd = position,
                TimeBegin = time,
                TimeEnd = time + data._updateInterval,
                State = state,
            };
        }
        
        private static void DrawBillboards(CommandBuffer cmd)
        {
            for (int i = 0; i < Atlases.Count; i++)
            {
                var material = Atlases[i]._material;
                // Draws one instance per triangle counted for atlas index i, three vertices each;
                // atlases with no triangles issue no draw.
                int numTriangles = BuffersTriangle.GetNum(i);

                if (numTriangles > 0)
                {
                     cmd.DrawProcedural(Matrix, material, ShaderPass, MeshTopology.Triangles, VertexCount, numTriangles);
                }
            }
        }
    }
}
