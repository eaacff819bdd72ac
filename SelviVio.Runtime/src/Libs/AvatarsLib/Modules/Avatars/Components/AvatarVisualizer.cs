/*
 * Builds and maintains an avatar's visible body from AvatarVisualizationData. It takes a pooled
 * avatar prefab instance, builds pooled renderers for each mesh entry and a material for each
 * material entry, and assigns those materials to the renderers in order. Renderers, the Animator
 * and extra GameObjects are then switched by the clamped LOD. UpdateVisualization stores the data
 * and provider, then builds at once, or defers while the LOD is Billboards or higher until
 * UpdateLod lowers it. The animator controller, animator integers and anchored transforms are kept
 * in fields, so they are applied again whenever a new avatar instance is created. The billboard
 * entry is refreshed on each visualization but is only active while the LOD is exactly Billboards.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Interfaces;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Models.Materials.Utils;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public class AvatarVisualizer : AutoSetOnValidateMonoBehaviour
    {
        /// <summary>
        /// ApplyCurrentLod activates the GameObject while the current LOD value is at most
        /// _maxLodState, and deactivates it otherwise.
        /// </summary>
        [Serializable]
        private class GameObjectLodState
        {
            public GameObject _gameObject;
            public AvatarLodState _maxLodState = AvatarLodState.Lod2;
        }
        /// <summary>
        /// Upper bound used by ClampLodState; UpdateLodMinMax overwrites it together with _minLod.
        /// </summary>
        [SerializeField]
        public AvatarLodState _maxLod = AvatarLodState.Invisible;
        [SerializeField]
        private GameObjectLodState[] _gameObjectLodStates = Array.Empty<GameObjectLodState>();
        /// <summary>
        /// Lower bound, checked before _maxLod, so if it is set above _maxLod a state below it
        /// yields _minLod while any other state yields _maxLod.
        /// </summary>
        [SerializeField]
        public AvatarLodState _minLod;
        [SerializeField]
        [AutoSet]
        [HideInInspector]
        public Transform _transform;
        /// <summary>
        /// Integer animator parameters set through UpdateAnimatorValue, kept so UpdateAnimator can
        /// set them again after Rebind on a new or rebuilt avatar.
        /// </summary>
        private readonly Dictionary<int, int> _animatorValueById = new();
        /// <summary>
        /// Transforms attached to avatar anchors and their modes; CreateAvatar reattaches all of
        /// them to each new avatar instance.
        /// </summary>
        private readonly Dictionary<Transform, AvatarAnchorMode> _modeByAnchored = new();
        /// <summary>
        /// Parent each anchored transform had when first anchored, used to restore it on release or
        /// UnAnchorFromAvatar.
        /// </summary>
        private readonly Dictionary<Transform, Transform> _previousParentByAnchored = new();
        /// <summary>
        /// Prefab index of the current avatar instance; short.MinValue marks none, and ExistsAvatar
        /// treats any negative value as none.
        /// </summary>
        private short _lastPrefabIndex = short.MinValue;
        private readonly BillboardGroupData _billboardData = new();
        private AvatarLodState _lodState = AvatarLodState.Invisible;
        /// <summary>
        /// Last requested LOD before clamping, kept so UpdateLodMinMax can clamp it again against
        /// new bounds.
        /// </summary>
        private AvatarLodState _nonClampedLodState = AvatarLodState.Invisible;
        private RuntimeAnimatorController _animatorController;
        /// <summary>
        /// Entry i corresponds to Visualization.MaterialDataIndices[i]; the list can be longer than
        /// NumPartMaterials until ReleaseExtraParts trims it.
        /// </summary>
        private readonly List<PartMaterial> _allPartMaterials = new();
        /// <summary>
        /// Entry i corresponds to Visualization.MeshesDataIndices[i], trimmed to NumPartRenderers
        /// in the same way as the material list.
        /// </summary>
        private readonly List<PartRenderers> _allPartRenderers = new();
        /// <summary>
        /// Delegates that let the generic UpdateParts and release helpers work on material parts.
        /// </summary>
        private static readonly PartMethods<PartMaterial> PartMaterialsMethods = new()
        {
            ActionRelease = ReleasePartMaterial,
            FuncLastObjectIndex = p => p.LastObjectIndex,
            FuncCreate = CreatePartMaterial
        };
        /// <summary>
        /// Fixed local bounds given to every skinned renderer created in CreateRenderers.
        /// </summary>
        private static readonly Bounds Bounds = new(Vector3.zero, new Vector3(1.3f, 2, 0.35f));
        private static readonly PartMethods<PartRenderers> PartRenderersMethods = new()
        {
            ActionRelease = ReleasePartRenderers,
            FuncLastObjectIndex = p => p.LastObjectIndex,
            FuncCreate = CreatePartRenderers
        };
        /// <summary>
        /// Squared distance to the camera, written by UpdateLodSortingValue.
        /// </summary>
        public float LodSortingValue { get; private set; }
        private Animator Animator => AvatarData._animator;
        private AvatarData AvatarData => Avatar._data;
        private byte[] BlendShapes => Visualization.BlendShapes;
        private bool ExistsAvatar => _lastPrefabIndex >= 0;
        private AvatarHolder LastPrefab => AssetsProvider.GetAvatarPrefab(_lastPrefabIndex);
        /// <summary>
        /// Used both as the threshold against 3 and as an index into each part's _lodIndices.
        /// </summary>
        private int LodValue => (int)_lodState;
        private IAvatarsAssetsProvider AssetsProvider { get; set; }
        private AvatarHolder Avatar { get; set; }
        private AvatarVisualizationData Visualization { get; set; }
        private int NumPartMaterials { get; set; }
        private int NumPartRenderers { get; set; }
        /// <summary>
        /// Set when ApplyVisualizationOrWaitLod skipped building because the LOD was Billboards or
        /// higher.
        /// </summary>
        private bool IsWaitingLod { get; set; }
        private void OnEnable()
        {
            AvatarsModule.Register(this);
        }
        /// <summary>
        /// Parts and the billboard are released and LOD is reset, but the avatar instance and
        /// _lastPrefabIndex stay, so a later EnsureAvatar with the same prefab index keeps that
        /// instance.
        /// </summary>
        private void OnDisable()
        {
            this.ReleaseAllParts();
            DeactivateBillboardIfCan();
            _animatorController = null;
            _animatorValueById.Clear();
            _modeByAnchored.Clear();
            _previousParentByAnchored.Clear();
            _lodState = AvatarLodState.Invisible;
            AvatarsModule.Unregister(this);
        }
        /// <summary>
        /// Any mode other than hand or head, including Skinned, resolves to the avatar's root
        /// transform.
        /// </summary>
        private static Transform GetAnchor(AvatarData avatar, AvatarAnchorMode mode) => mode switch
        {
            AvatarAnchorMode.HandAnchored => avatar._transformHand,
            AvatarAnchorMode.HeadAnchored => avatar._transformHead,
            AvatarAnchorMode.Root => avatar._transform,
            _ => avatar._transform
        };
        /// <summary>
        /// Slot i is kept when its part already holds objectsIndices[i]; otherwise a new part is
        /// created, then the old one is released or the new one appended. For example, existing
        /// [5,7] with requested [5,9,2] keeps slot 0, replaces slot 1 with 9 and appends 2. The
        /// list never shrinks here, so callers follow with ReleaseExtraParts.
        /// </summary>
        private static void UpdateParts<T>(IReadOnlyList<short> objectsIndices, AvatarData avatar, IAvatarsAssetsProvider provider, PartMethods<T> methods, IList<T> allParts) where T : struct
        {
            for (int i = 0; i < objectsIndices.Count; i++)
            {
                var idx = objectsIndices[i];
                if (allParts.Count > i && methods.FuncLastObjectIndex(allParts[i]) == idx)
                {
                    continue;
                }
                var part = methods.FuncCreate(avatar, provider, idx);
                if (allParts.Count <= i)
                {
                    allParts.Add(part);
                }
                else
                {
                    methods.ActionRelease(allParts[i]);
                    allParts[i] = part;
                }
            }
        }
        private static void ReleaseAllParts<T>(ICollection<T> allParts, PartMethods<T> methods) where T : struct
        {
            foreach (var p in allParts)
            {
                methods.ActionRelease(p);
            }
            allParts.Clear();
        }
        /// <summary>
        /// Releases the parts from index num onward and removes them; with 4 parts and num 2, parts
        /// 2 and 3 are released and removed.
        /// </summary>
        private static void ReleaseExtraParts<T>(int num, List<T> allParts, PartMethods<T> methods) where T : struct
        {
            for (var i = num; i < allParts.Count; i++)
            {
                methods.ActionRelease(allParts[i]);
            }
            allParts.RemoveRangeIfCan(num, allParts.Count - num);
        }
        /// <summary>
        /// A null controller means the prefab's own controller. The value is stored even with no
        /// avatar, so CreateAvatar applies it later.
        /// </summary>
        private void ApplyAnimatorController(RuntimeAnimatorController animatorController)
        {
            _animatorController = animatorController;
            if (ExistsAvatar)
            {
                Animator.runtimeAnimatorController = _animatorController == null ? LastPrefab._data._animator.runtimeAnimatorController : _animatorController;
            }
        }
        private void ApplyAnchoring()
        {
            foreach (var pair in _modeByAnchored)
            {
                ApplyAnchoring(pair.Key, pair.Value);
            }
        }
        /// <summary>
        /// worldPositionStays false keeps the transform's local pose, now relative to the anchor.
        /// </summary>
        private void ApplyAnchoring(Transform anchored, AvatarAnchorMode mode)
        {
            anchored.SetParent(GetAnchor(AvatarData, mode), false);
        }
        /// <summary>
        /// At Billboards or any higher LOD nothing is built, and UpdateLod retries once the LOD
        /// drops below Billboards.
        /// </summary>
        private void ApplyVisualizationOrWaitLod()
        {
            if (_lodState >= AvatarLodState.Billboards)
            {
                IsWaitingLod = true;
                return;
            }
            IsWaitingLod = false;
            ApplyVisualization();
        }
        /// <summary>
        /// Renderers and materials must both be updated before SetRenderersMaterials pairs them,
        /// and UpdateAnimator runs last so its Rebind sees the final renderers.
        /// </summary>
        private void ApplyVisualization()
        {
            EnsureAvatar();
            UpdateRenderers();
            UpdateMaterials();
            SetRenderersMaterials();
            ApplyCurrentLod();
            UpdateAnimator();
        }
        /// <summary>
        /// A new instance is made only when the prefab index changes; otherwise the current body is
        /// updated in place.
        /// </summary>
        private void EnsureAvatar()
        {
            if (_lastPrefabIndex != Visualization.PrefabIndex)
            {
                ReleaseAvatarIfExist();
                CreateAvatar();
            }
        }
        private void CreateAvatar()
        {
            _lastPrefabIndex = Visualization.PrefabIndex;
            Avatar = PoolPrefabs.Get<AvatarHolder>(LastPrefab, _transform, false);
            ApplyAnimatorController(_animatorController);
            ApplyAnchoring();
        }
        /// <summary>
        /// Parts are released and anchored transforms are returned to their saved parents before
        /// the instance goes back to the pool. Their map entries stay, so CreateAvatar anchors them
        /// again. Outside play mode, all children of this GameObject are destroyed as well.
        /// </summary>
        private void ReleaseAvatarIfExist()
        {
            if (ExistsAvatar)
            {
                this.ReleaseAllParts();
                foreach (var anchorPair in _previousParentByAnchored)
                {
                    anchorPair.Key.SetParent(anchorPair.Value, false);
                }
                PoolPrefabs.Release(Avatar, AssetsProvider.GetAvatarPrefab(_lastPrefabIndex), null);
                Avatar = null;
                _lastPrefabIndex = short.MinValue;
            }
            if (!Application.isPlaying)
            {
                gameObject.DestroyChildren();
            }
        }
        private void ReleaseAllParts()
        {
            ReleaseAllParts(_allPartRenderers, PartRenderersMethods);
            ReleaseAllParts(_allPartMaterials, PartMaterialsMethods);
        }
        /// <summary>
        /// k runs across all renderer parts, so materials are used in order. For example, a part
        /// with 2 slots followed by one with 3 takes materials 0-1 and then 2-4. The total slot
        /// count must not exceed the material list length.
        /// </summary>
        private void SetRenderersMaterials()
        {
            int k = 0;
            for (int i = 0; i < NumPartRenderers; i++)
            {
                var renderers = _allPartRenderers[i];
                var r = renderers.Renderers;
                var materials = renderers.SharedMaterials;
                for (int j = 0; j < materials.Length; j++)
                {
                    materials[j] = _allPartMaterials[k++].Material;
                }
                foreach (var t in r)
                {
                    t.sharedMaterials = materials;
                }
            }
        }
        /// <summary>
        /// Rebind resets the animator, so every stored integer parameter is set again.
        /// </summary>
        private void UpdateAnimator()
        {
            Animator.Rebind();
            foreach (var pair in _animatorValueById)
            {
                Animator.SetInteger(pair.Key, pair.Value);
            }
        }
        /// <summary>
        /// Below LOD value 3, each part enables only the renderer whose index equals
        /// _lodIndices[LodValue]. For example, LodValue 1 with map [0,1,1] enables renderer 1 only.
        /// At 3 or above, every renderer and the Animator are off.
        /// </summary>
        private void ApplyCurrentLod()
        {
            if (ExistsAvatar)
            {
                Animator.enabled = LodValue < 3;
            }
            foreach (var part in _allPartRenderers)
            {
                var map = part.MeshesData._lodIndices;
                var renderers = part.Renderers;
                for (int j = 0; j < renderers.Length; j++)
                {
                    renderers[j].enabled = LodValue < 3 && map[LodValue] == j;
                }
            }
            foreach (var state in _gameObjectLodStates)
            {
                state._gameObject.EnsureState((int)_lodState <= (int)state._maxLodState);
            }
            UpdateBillboardState();
        }
        private AvatarLodState ClampLodState(AvatarLodState state)
        {
            if (state < _minLod)
            {
                state = _minLod;
            }
            else if (state > _maxLod)
            {
                state = _maxLod;
            }
            return state;
        }
        /// <summary>
        /// The billboard is deactivated before its data fields are overwritten;
        /// UpdateBillboardState then reactivates it only at the Billboards LOD.
        /// </summary>
        private void UpdateBillboard()
        {
            DeactivateBillboardIfCan();
            UpdateBillboardData();
            UpdateBillboardState();
        }
        private void UpdateBillboardData()
        {
            _billboardData._atlasIdHash = AvatarsModule.BillboardAtlasIdHash;
            _billboardData._customFrags = Visualization.BillboardCustomFrags;
            _billboardData._isDynamic = true;
            _billboardData._parts = Visualization.BillboardParts;
            _billboardData._transform = transform;
        }
        /// <summary>
        /// Only the exact Billboards state activates the billboard, and the atlas hash is refreshed
        /// just before activation.
        /// </summary>
        private void UpdateBillboardState()
        {
            if (_lodState != AvatarLodState.Billboards)
            {
                DeactivateBillboardIfCan();
                return;
            }
            if (_billboardData.CanActivate)
            {
                _billboardData._atlasIdHash = AvatarsModule.BillboardAtlasIdHash;
                BillboardsModule.Activate(_billboardData);
            }
        }
        private void DeactivateBillboardIfCan()
        {
            if (_billboardData.CanDeactivate)
            {
                BillboardsModule.Deactivate(_billboardData);
            }
        }
        /// <summary>
        /// The avatar argument is unused; a new part starts on the shared material asset, marked as
        /// not owned.
        /// </summary>
        private static PartMaterial CreatePartMaterial(AvatarData _, IAvatarsAssetsProvider provider, short objectIndex)
        {
            var materialData = provider.GetMaterialData(objectIndex);
            return new PartMaterial
            {
                IsOwnMaterial = false,
                LastObjectIndex = objectIndex,
                Material = materialData._material,
                MaterialData = materialData
            };
        }
        private static void ReleasePartMaterial(PartMaterial partMaterial)
        {
            DestroyOwnMaterialIfNeed(ref partMaterial);
        }
        /// <summary>
        /// Only materials copied in UpdatePartMaterials are destroyed; the shared assets from the
        /// provider are not.
        /// </summary>
        private static void DestroyOwnMaterialIfNeed(ref PartMaterial partMaterial)
        {
            if (partMaterial.IsOwnMaterial)
            {
                partMaterial.Material.Destroy();
            }
        }
        private void UpdateMaterials()
        {
            UpdateParts(Visualization.MaterialDataIndices, AvatarData, AssetsProvider, PartMaterialsMethods, _allPartMaterials);
            ReleaseExtraParts(NumPartMaterials, _allPartMaterials, PartMaterialsMethods);
            UpdatePartMaterials();
        }
        /// <summary>
        /// PartMaterial is a struct, so each entry is copied, changed and written back.
        /// ownMaterialsIndex counts only parts using their own material, so with UseOwnMaterials
        /// [false,true,true] part 1 reads OwnColors 0-2 and part 2 reads 3-5. Parts past the end of
        /// UseOwnMaterials use the shared material.
        /// </summary>
        private void UpdatePartMaterials()
        {
            int ownMaterialsIndex = 0;
            for (int i = 0; i < NumPartMaterials; i++)
            {
                var p = _allPartMaterials[i];
                var m = p.MaterialData;
                if (Visualization.UseOwnMaterials.Count > i && Visualization.UseOwnMaterials[i])
                {
                    if (!p.IsOwnMaterial)
                    {
                        p.IsOwnMaterial = true;
                        // A per-avatar copy, so the color changes below do not affect the shared
                        // asset.
                        p.Material = new Material(p.MaterialData._material);
                    }
                    UpdatePartMaterialColors(ref p, ownMaterialsIndex++);
                }
                else
                {
                    // Switching back to the shared material destroys the copy first.
                    DestroyOwnMaterialIfNeed(ref p);
                    p.IsOwnMaterial = false;
                    p.Material = m._material;
                }
                _allPartMaterials[i] = p;
            }
        }
        private void UpdatePartMaterialColors(ref PartMaterial partMaterial, int ownMaterialIndex)
        {
            for (int i = 0; i < 3; i++)
            {
                var c = Visualization.OwnColors[ownMaterialIndex * 3 + i];
                partMaterial.Material.ChangeBaseColor(i, c);
            }
        }
        /// <summary>
        /// One renderer is created per LOD mesh, parented to the anchor for the part's mode.
        /// Skinned parts get an empty filter array instead of a pooled one.
        /// </summary>
        private static PartRenderers CreatePartRenderers(AvatarData avatar, IAvatarsAssetsProvider provider, short objectIndex)
        {
            var meshesData = provider.GetMeshesData(objectIndex);
            var numLods = meshesData._lodes.Length;
            bool isSkinned = meshesData._mode == AvatarAnchorMode.Skinned;
            var renderers = PoolArrays<Renderer>.Get(numLods);
            MeshFilter[] filters = isSkinned ? Array.Empty<MeshFilter>() : PoolArrays<MeshFilter>.Get(numLods);
            Transform anchor = GetAnchor(avatar, meshesData._mode);
            CreateRenderers(meshesData, isSkinned, anchor, renderers, filters);
            var part = new PartRenderers
            {
                LastObjectIndex = objectIndex,
                MeshesData = meshesData,
                MeshFilters = filters,
                Renderers = renderers,
                SharedMaterials = PoolArrays<Material>.Get(meshesData._numMaterials)
            };
            return part;
        }
        /// <summary>
        /// renderers.Count equals the LOD count; each pooled renderer takes the parent's layer and
        /// the part's pose.
        /// </summary>
        private static void CreateRenderers(MeshesData meshesData, bool isSkinned, Transform parent, IList<Renderer> renderers, IList<MeshFilter> filters)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                var mesh = meshesData._lodes[i]._mesh;
                var pose = meshesData._pose;
                Renderer r;
                if (isSkinned)
                {
                    var s = PoolPrefabs.Get<SkinnedMeshRenderer>(parent, false);
                    s.sharedMesh = mesh;
                    s.localBounds = Bounds;
                    r = s;
                }
                else
                {
                    r = PoolPrefabs.Get<MeshRenderer, MeshFilter>(parent, false);
                    filters[i] = r.GetComponent<MeshFilter>();
                    filters[i].sharedMesh = mesh;
                }
                r.gameObject.layer = parent.gameObject.layer;
                renderers[i] = r;
                r.transform.SetLocalPose(pose);
            }
        }
        /// <summary>
        /// The empty filter array used by skinned parts is not returned to the pool; the renderer
        /// and material arrays always are.
        /// </summary>
        private static void ReleasePartRenderers(PartRenderers partRenderers)
        {
            var r = partRenderers.Renderers;
            var f = partRenderers.MeshFilters;
            for (int i = 0; i < r.Length; i++)
            {
                ReleaseRenderer(r[i], i, partRenderers);
            }
            if (f != null && f.Length > 0)
            {
                PoolArrays<MeshFilter>.Release(f, true);
            }
            PoolArrays<Renderer>.Release(r, true);
            PoolArrays<Material>.Release(partRenderers.SharedMaterials, true);
        }
        /// <summary>
        /// Renderers that Unity reports as destroyed are skipped. Materials and meshes are cleared
        /// before pooling, and i selects the matching MeshFilter slot.
        /// </summary>
        private static void ReleaseRenderer(Renderer r, int i, PartRenderers partRenderers)
        {
            if (!r)
            {
                return;
            }
            r.sharedMaterials = Array.Empty<Material>();
            if (r is SkinnedMeshRenderer s)
            {
                s.sharedMesh = null;
                PoolPrefabs.Release(s);
            }
            else
            {
                partRenderers.MeshFilters[i].sharedMesh = null;
                PoolPrefabs.Release<MeshRenderer, MeshFilter>((MeshRenderer)r);
            }
        }
        private void UpdateRenderers()
        {
            UpdateParts(Visualization.MeshesDataIndices, AvatarData, AssetsProvider, PartRenderersMethods, _allPartRenderers);
            ReleaseExtraParts(NumPartRenderers, _allPartRenderers, PartRenderersMethods);
            UpdateBlendShapes();
        }
        private void UpdateBlendShapes()
        {
            foreach (var partRenderers in _allPartRenderers)
            {
                var renderers = partRenderers.Renderers;
                var lods = partRenderers.MeshesData._lodes;
                for (int j = 0; j < renderers.Length; j++)
                {
                    UpdateBlendShapes(renderers[j], lods[j]._blendShapesIndices);
                }
            }
        }
        /// <summary>
        /// Only skinned renderers are changed. indices[i] lists the blend shapes for control i,
        /// whose value comes from BlendShapes[i], or the default when missing or outside the
        /// Min/Max range. With two shapes the value is split around the default: with default 50, a
        /// value of 70 gives weights 40 and 0, and a value of 30 gives 0 and 40.
        /// </summary>
        private void UpdateBlendShapes(Renderer r, IReadOnlyList<SerializableList<int>> indices)
        {
            if (r is SkinnedMeshRenderer s)
            {
                //apenas reseta para os shapes que controlamos
                for (int i = 0; i < indices.Count; i++)
                {
                    var defaultValue = AvatarsConstants.DefaultBlendShape[i];
                    var list = indices[i]._list;
                    var value = BlendShapes.Length > i ? BlendShapes[i] : defaultValue;
                    if (value < AvatarsConstants.MinBlendShape[i] || value > AvatarsConstants.MaxBlendShape[i])
                    {
                        value = defaultValue;
                    }
                    if (list.Count == 1)
                    {
                        s.SetBlendShapeWeight(list[0], value);
                    }
                    else if (list.Count == 2)
                    {
                        s.SetBlendShapeWeight(list[0], UnityEngine.Mathf.Max((value - defaultValue) * 2, 0));
                        s.SetBlendShapeWeight(list[1], UnityEngine.Mathf.Max((defaultValue - value) * 2, 0));
                    }
                }
            }
        }
        /// <summary>
        /// The mode is always recorded; the transform is moved at once only if an avatar exists,
        /// otherwise CreateAvatar does it.
        /// </summary>
        public void AnchorToAvatar(Transform anchored, AvatarAnchorMode mode)
        {
            _modeByAnchored[anchored] = mode;
            // The parent at the first anchoring is kept: anchoring again does not overwrite it
            // with the current parent, which may already be an avatar bone.
            _previousParentByAnchored.TryAdd(anchored, anchored.parent);
            if (ExistsAvatar)
            {
                ApplyAnchoring(anchored, mode);
            }
        }
        public int GetAnimatorValue(int id) => CollectionsUtil.GetOrDefault(id, _animatorValueById);
        public void RestoreDefaultAnimatorController()
        {
            ApplyAnimatorController(null);
        }
        public void UnAnchorFromAvatar(Transform anchored)
        {
            // UnAnchor removes the entry from both maps, so the object is not anchored again
            // when a new body is created.
            if (_previousParentByAnchored.TryGetValue(anchored, out var parent))
            {
                anchored.SetParent(parent, false);
            }
            _modeByAnchored.Remove(anchored);
            _previousParentByAnchored.Remove(anchored);
        }
        public void UpdateAnimatorController(RuntimeAnimatorController ac)
        {
            ApplyAnimatorController(ac);
        }
        /// <summary>
        /// The value is stored so it is set again after the next Rebind.
        /// </summary>
        public void UpdateAnimatorValue(int id, int value)
        {
            _animatorValueById[id] = value;
            if (ExistsAvatar)
            {
                Animator.SetInteger(id, value);
            }
        }
        /// <summary>
        /// Only writes the state into the billboard data; activation or deactivation happens
        /// elsewhere.
        /// </summary>
        public void UpdateBillboardState(uint state)
        {
            _billboardData._state = state;
        }
        /// <summary>
        /// The requested state is clamped and applied only if it differs from the current one. A
        /// deferred visualization is then retried, and it builds only if the new LOD is below
        /// Billboards.
        /// </summary>
        public void UpdateLod(AvatarLodState state)
        {
            _nonClampedLodState = state;
            state = ClampLodState(state);
            if (_lodState != state)
            {
                _lodState = state;
                ApplyCurrentLod();
                if (IsWaitingLod)
                {
                    ApplyVisualizationOrWaitLod();
                }
            }
        }
        /// <summary>
        /// Clamps the last raw request again against the new bounds.
        /// </summary>
        public void UpdateLodMinMax(AvatarLodState min, AvatarLodState max)
        {
            _minLod = min;
            _maxLod = max;
            UpdateLod(_nonClampedLodState);
        }
        /// <summary>
        /// The squared distance avoids a square root and is only used for ordering.
        /// </summary>
        public void UpdateLodSortingValue(Vector3 cameraPosition)
        {
            LodSortingValue = (_transform.position - cameraPosition).sqrMagnitude;
        }
        /// <summary>
        /// The part counts come from the index lists. The billboard data is refreshed even when
        /// building is deferred.
        /// </summary>
        public void UpdateVisualization(AvatarVisualizationData data, IAvatarsAssetsProvider assetsProvider)
        {
            AssetsProvider = assetsProvider;
            Visualization = data;
            NumPartMaterials = Visualization.MaterialDataIndices.Count;
            NumPartRenderers = Visualization.MeshesDataIndices.Count;
            ApplyVisualizationOrWaitLod();
            UpdateBillboard();
        }
        /// <summary>
        /// Per-type callbacks that let one generic routine create, compare and release both part
        /// kinds.
        /// </summary>
        private class PartMethods<T> where T : struct
        {
            public Action<T> ActionRelease { get; set; }
            public Func<T, short> FuncLastObjectIndex { get; set; }
            public Func<AvatarData, IAvatarsAssetsProvider, short, T> FuncCreate { get; set; }
        }
        /// <summary>
        /// A value type, so changes made to a copy must be stored back into the list.
        /// </summary>
        private struct PartMaterial
        {
            public bool IsOwnMaterial;
            public short LastObjectIndex;
            public Material Material;
            public MaterialData MaterialData;
        }
        /// <summary>
        /// Renderers and MeshFilters are indexed by LOD; all three arrays come from PoolArrays and
        /// go back there on release.
        /// </summary>
        private struct PartRenderers
        {
            public short LastObjectIndex;
            public MeshesData MeshesData;
            public MeshFilter[] MeshFilters;
            public Renderer[] Renderers;
            public Material[] SharedMaterials;
        }
    }
}
