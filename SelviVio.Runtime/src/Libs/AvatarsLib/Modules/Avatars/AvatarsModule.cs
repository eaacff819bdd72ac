/*
 * Keeps avatar customization state and drives avatar level of detail. A live
 * customization/customizer pair holds the player's current edits, and a second pair serves as
 * scratch space. Both pairs are built from the same asset data in ChangeAvatarsAssets. The
 * ApplyToCustomization and Change methods edit the live pair through AvatarCustomizationUtil, and
 * ApplyToVisualization copies the result into the shared AvatarVisualization and raises
 * OnVisualizationChanged. The public SetVisualization overloads fill caller-supplied data using
 * the scratch pair. Registered visualizers are sorted by their LOD sorting value at most once per
 * frame and given LOD states from a per-quality table.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Interfaces;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.CoreLib.Runtime.Patterns;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.RenderingLib.Runtime.Model;
using PrinoNo.RenderingLib.Runtime.Modules.Environment;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars
{
    public class AvatarsModule : BaseMonoModule<AvatarsModule>, IAvatarsAssetsProvider
    {
        /// <summary>
        /// Shared visualization target that ApplyToVisualization refills from the live
        /// customization before raising OnVisualizationChanged.
        /// </summary>
        public static AvatarVisualizationData AvatarVisualization { get; } = new AvatarVisualizationData();
        public static AvatarsCameraMode          AvatarsCameraMode   { get; private set; } = AvatarsCameraMode.Default;
        /// <summary>
        /// Reads through the live customizer, so it reflects whatever data was last passed to
        /// ChangeAvatarsAssets.
        /// </summary>
        public static AvatarsAssetsData          AvatarsAssets       => Customizer.AvatarsAssets;
        /// <summary>
        /// Each event starts with an empty handler, so the dispatch methods can invoke it directly
        /// without a null check, even after every subscriber has unsubscribed.
        /// </summary>
        public static event System.Action        OnAvatarsAssetsChanged       = () => { };
        public static event System.Action        OnAvatarsCameraModeChanged   = () => { };
        public static event System.Action        OnEnterCustomizerMode        = () => { };
        public static event System.Action        OnExitCustomizerMode         = () => { };
        public static event System.Action<VisualizationChangeMode> OnVisualizationChanged = _ => { };

        /// <summary>
        /// Scratch pair used by the draft, predefined, haircut, head and byte-array paths. Each
        /// call overwrites it, so its contents are only meaningful until the next such call.
        /// </summary>
        private static readonly AvatarCustomizationData BufferCustomization = new AvatarCustomizationData();
        private static readonly AvatarCustomizerData    BufferCustomizer    = new AvatarCustomizerData();
        /// <summary>
        /// Live pair that holds the current edits; serialization, restoration and
        /// ApplyToVisualization all work on it.
        /// </summary>
        private static readonly AvatarCustomizationData Customization       = new AvatarCustomizationData();
        private static readonly AvatarCustomizerData    Customizer          = new AvatarCustomizerData();
        /// <summary>
        /// Filled only by RecalculateUsedBlendShapes and kept free of duplicates by
        /// AddUsedBlendShapes.
        /// </summary>
        private static readonly List<BlendShapesKind>   UsedBlendShapes     = new List<BlendShapesKind>();
        /// <summary>
        /// Holds the directional lights switched off when entering customizer mode, so that exiting
        /// turns exactly those back on.
        /// </summary>
        private static readonly List<Light>             OtherLights         = new List<Light>();

        /// <summary>
        /// Both pairs are initialised from the same data, so ids and indices resolve the same way
        /// in each. The event fires only after both are ready.
        /// </summary>
        public static void ChangeAvatarsAssets(AvatarsAssetsData data)
        {
            AvatarCustomizationUtil.InitCustomizer(Customization,       Customizer, data);
            AvatarCustomizationUtil.InitCustomizer(BufferCustomization, BufferCustomizer, data);
            ActionsUtil.SafeInvoke(OnAvatarsAssetsChanged);
        }

        /// <summary>
        /// Keeps assets whose _id is in ids; the results follow the asset list's order, not the
        /// order of ids.
        /// </summary>
        public static IEnumerable<AvatarsAssetsData.DraftAvatarData> GetDraftAvatars(ICollection<int> ids)
            => GetItems(Customizer.AvatarsAssets._draftAvatars, ids);

        /// <summary>
        /// Matches on mask equality, not on overlapping bits: an item with mask 3 is not returned
        /// for a query mask of 1.
        /// </summary>
        public static IEnumerable<AvatarsAssetsData.DraftAvatarData> GetDraftAvatars(long playerRolesMask)
            => GetItems(Customizer.AvatarsAssets._draftAvatars, playerRolesMask);

        public static IEnumerable<AvatarsAssetsData.PredefinedAvatarData> GetPredefinedAvatars(ICollection<int> ids)
            => GetItems(Customizer.AvatarsAssets._predefinedAvatars, ids);

        public static IEnumerable<AvatarsAssetsData.PredefinedAvatarData> GetPredefinedAvatars(long playerRolesMask)
            => GetItems(Customizer.AvatarsAssets._predefinedAvatars, playerRolesMask);

        /// <summary>
        /// The module instance itself is the provider; its three lookups are the explicit interface
        /// members below.
        /// </summary>
        public static IAvatarsAssetsProvider AssetsProvider => Instance;
        public static int BillboardAtlasIdHash { get; private set; }
        public static bool IsCustomizerMode    { get; private set; }
        public static int NumCustomizerModeEntered { get; private set; }

        /// <summary>
        /// Frame number of the last LOD pass; ProcessLodesIfNeed compares it with Time.frameCount.
        /// </summary>
        private static int _lastProcessLodesFrame;
        private static readonly List<AvatarVisualizer> AvatarVisualizers = new List<AvatarVisualizer>();
        /// <summary>
        /// Cached once so that sorting does not create a new delegate from the method group on
        /// every pass.
        /// </summary>
        private static readonly System.Comparison<AvatarVisualizer> LodComparison = LodComparisonImpl;

        /// <summary>
        /// Rows are indexed by RenderingModel.QualityLevel and columns by (int)AvatarLodState from
        /// Lod0 to Invisible. Each entry is how many of the next-nearest avatars get that state.
        /// For example, at quality 0 with 20 avatars: column 0 takes none, column 1 takes avatar 0,
        /// column 2 takes avatars 1–10, column 3 takes the remaining 9, and column 4 takes nothing.
        /// The last column, short.MaxValue, absorbs every avatar still left.
        /// </summary>
        private static readonly int[,] LodStateNumAvatars =
        {
            {0, 1, 10, 200, short.MaxValue},
            {1, 3, 20, 500, short.MaxValue},
            {4, 4, 30, 1000, short.MaxValue},
            {5, 5, 35, 1000, short.MaxValue},
            {6, 6, 40, 1000, short.MaxValue},
            {7, 7, 50, 1000, short.MaxValue},
        };

        /// <summary>
        /// There is no check for an unchanged mode, so the event fires even when the same mode is
        /// set again.
        /// </summary>
        public static void ChangeAvatarsCameraMode(AvatarsCameraMode mode)
        {
            AvatarsCameraMode = mode;
            OnAvatarsCameraModeChanged();
        }

        public static void EnterCustomizerMode() => ChangeCustomizerMode(true);

        public static void ExitCustomizerMode()  => ChangeCustomizerMode(false);

        /// <summary>
        /// Has no duplicate check; a visualizer registered twice is updated twice per LOD pass, and
        /// Unregister removes only one entry.
        /// </summary>
        public static void Register(AvatarVisualizer avatar) => AvatarVisualizers.Add(avatar);

        public static void RegisterBillboardAtlas(int idHash) => BillboardAtlasIdHash = idHash;

        public static void Unregister(AvatarVisualizer avatar) => AvatarVisualizers.Remove(avatar);

        private static void DispatchEnterCustomizerMode() => OnEnterCustomizerMode();

        private static void DispatchExitCustomizerMode() => OnExitCustomizerMode();

        private static void DispatchVisualizationChanged(VisualizationChangeMode mode) => OnVisualizationChanged(mode);

        public static bool AreDraftAvatarsAvailable => AvailableDraftAvatars.Count > 0;

        public static IReadOnlyList<AvatarsAssetsData.DraftAvatarData>       AvailableDraftAvatars       => Customizer.AvailableDraftAvatars;
        public static IReadOnlyList<AvatarsAssetsData.EyesData>              AvailableEyes               => Customizer.AvailableEyes;
        public static IReadOnlyList<AvatarsAssetsData.HaircutData>           AvailableHaircuts           => Customizer.AvailableHaircuts;
        public static IReadOnlyList<AvatarsAssetsData.HeadData>              AvailableHeads              => Customizer.AvailableHeads;
        public static IReadOnlyList<AvatarsAssetsData.NailsData>             AvailableNails              => Customizer.AvailableNails;
        public static IReadOnlyList<AvatarsAssetsData.PredefinedAvatarData>  AvailablePredefinedAvatars  => Customizer.AvailablePredefinedAvatars;
        public static byte[]                                                 BlendShapes                 => Customization.BlendShapes;
        /// <summary>
        /// Returns the first predefined avatar's category, or 0 when the customization has no
        /// predefined avatars.
        /// </summary>
        public static int                                                    CustomizationPredefinedCategory
            => Customization.PredefinedAvatars.FirstOrDefault()?._category ?? 0;

        public static void ApplyToCustomization(AvatarsAssetsData.ClothingData             clothing) => AvatarCustomizationUtil.PutOn(            Customization, Customizer, clothing);
        /// <summary>
        /// Unlike the predefined overload, applying a draft also refreshes the customizer's
        /// available lists.
        /// </summary>
        public static void ApplyToCustomization(AvatarsAssetsData.DraftAvatarData          draft)    { AvatarCustomizationUtil.SetFrom(           Customization, Customizer, draft); AvatarCustomizationUtil.UpdateAvailable(Customization, Customizer); }
        public static void ApplyToCustomization(AvatarsAssetsData.EyesData                 eyes)     => AvatarCustomizationUtil.Change(Customization, eyes);
        public static void ApplyToCustomization(AvatarsAssetsData.HaircutData              haircut)  => AvatarCustomizationUtil.Change(Customization, haircut);
        public static void ApplyToCustomization(AvatarsAssetsData.HeadData                 head)     => AvatarCustomizationUtil.Change(Customization, head);
        public static void ApplyToCustomization(AvatarsAssetsData.NailsData                nails)    => AvatarCustomizationUtil.Change(Customization, nails);
        public static void ApplyToCustomization(AvatarsAssetsData.PredefinedAvatarData     predefined) => AvatarCustomizationUtil.SetFrom(           Customization, Customizer, predefined);

        /// <summary>
        /// Writes into the colour collection that GetOrAddCustomColors returns for the item, so
        /// colorIndex must be within that collection's range.
        /// </summary>
        public static void ChangeCustomColor(AvatarsAssetsData.BaseAvatarItemData item,   int    colorIndex, Color color) => AvatarCustomizationUtil.GetOrAddCustomColors(Customization, item)[colorIndex] = color;
        /// <summary>
        /// The available lists depend on the role mask, so they are recomputed right after it
        /// changes.
        /// </summary>
        public static void ChangePlayerRolesMask(long mask)                 { Customizer.PlayerRolesMask = mask; AvatarCustomizationUtil.UpdateAvailable(Customization, Customizer); }
        public static void ChangeSpecialColor(ColorizeKind kind,            Color color)                             => Customization.ColorBySpecialKind[kind] = color;

        public static IReadOnlyList<AvatarsAssetsData.ClothingData> GetAvailable(ClothingKind kind)
            => Customizer.AvailableClothes.GetElems(kind);

        public static Color GetCustomColor(AvatarsAssetsData.BaseAvatarItemData item, int colorIndex)
            => AvatarCustomizationUtil.GetOrAddCustomColors(Customization, item)[colorIndex];

        /// <summary>
        /// Uses the first head index listed for the draft within its body group, and returns null
        /// when the draft lists no heads.
        /// </summary>
        public static AvatarsAssetsData.HeadData GetHead(AvatarsAssetsData.DraftAvatarData draft)
        {
            var bodyGroup = Customizer.AvatarsAssets._bodyGroups[draft._bodyGroupIndex];
            return draft._headIndices.Length == 0 ? null : bodyGroup._heads[draft._headIndices[0]];
        }

        public static Color GetSpecialColor(ColorizeKind kind, Color colorDefault)
            => Customization.ColorBySpecialKind.TryGetValue(kind, out Color color) ? color : colorDefault;

        public static bool IsUsed(BlendShapesKind kind) => UsedBlendShapes.Contains(kind);

        /// <summary>
        /// Each blend shape's integer value indexes both the values array and the constant min/max
        /// tables. The byte bounds select the integer Random.Range, whose maximum is exclusive.
        /// With min 10 and max 20 the result is 10–19, and equal bounds return min.
        /// </summary>
        public static void RandomizeBlendShapes(byte[] values, IEnumerable<BlendShapesKind> blendShapes)
        {
            foreach (BlendShapesKind kind in blendShapes)
            {
                int index    = (int)kind;
                byte max     = AvatarsConstants.MaxBlendShape[index];
                byte min     = AvatarsConstants.MinBlendShape[index];
                values[index] = (byte)Random.Range(min, max);
            }
        }

        /// <summary>
        /// The list is rebuilt from scratch as the union of the blend shape kinds of body pieces,
        /// clothes, haircuts and heads, in order of first appearance.
        /// </summary>
        public static void RecalculateUsedBlendShapes()
        {
            UsedBlendShapes.Clear();
            AddUsedBlendShapes(Customization.BodyPieces);
            AddUsedBlendShapes<AvatarsAssetsData.ClothingData>(Customization.Clothes.AllElems);
            AddUsedBlendShapes(Customization.Haircuts);
            AddUsedBlendShapes(Customization.Heads);
        }

        /// <summary>
        /// Resetting first keeps earlier state from surviving in fields the serialized data does
        /// not set. Correction then runs on the fully deserialized result.
        /// </summary>
        public static void RestoreCustomizationByIds(byte[] serialized, bool usePredefined)
        {
            AvatarCustomizationUtil.ResetCustomization( Customization);
            AvatarSerializationUtil.DeserializeByIds(   Customization, Customizer, serialized);
            AvatarCustomizationUtil.CorrectCustomization(Customization, Customizer, usePredefined);
        }

        /// <summary>
        /// The by-id form is the one RestoreCustomizationByIds reads; the by-index form is the one
        /// SetVisualization(data, byte[]) reads.
        /// </summary>
        public static byte[] SerializeCustomizationByIds()   => AvatarSerializationUtil.SerializeByIds(  Customization, Customizer);
        public static byte[] SerializeCustomizationByIndices() => AvatarSerializationUtil.SerializeByIndices(Customization, Customizer);

        /// <summary>
        /// Serializes a draft through the scratch pair, leaving the live customization unchanged.
        /// </summary>
        public static byte[] SerializeCustomizationByIndices(AvatarsAssetsData.DraftAvatarData draft)
        {
            AvatarCustomizationUtil.SetFrom(    BufferCustomization, BufferCustomizer, draft);
            return AvatarSerializationUtil.SerializeByIndices(BufferCustomization, BufferCustomizer);
        }

        public static void ApplyToVisualization(VisualizationChangeMode mode)
        {
            AvatarVisualizationUtil.SetFrom(AvatarVisualization, Customization);
            DispatchVisualizationChanged(mode);
        }

        /// <summary>
        /// Shows a single item on the live prefab with the live blend shapes, adding only that
        /// item's material and mesh indices after the reset.
        /// </summary>
        public static void SetVisualization(AvatarVisualizationData data, AvatarsAssetsData.BaseAvatarItemData itemData)
        {
            AvatarVisualizationUtil.ResetVisualization(data);
            data.BlendShapes  = Customization.BlendShapes;
            data.PrefabIndex  = Customization.PrefabIndex;
            data.MaterialDataIndices.AddRange(itemData._materialDataIndices);
            data.MeshesDataIndices.AddRange(  itemData._meshesDataIndices);
        }

        public static void SetVisualization(AvatarVisualizationData data, AvatarsAssetsData.DraftAvatarData draft)
        {
            AvatarCustomizationUtil.SetFrom( BufferCustomization, BufferCustomizer, draft);
            AvatarVisualizationUtil.SetFrom(data, BufferCustomization);
        }

        /// <summary>
        /// Previews a haircut on the current first head with the current blend shapes.
        /// </summary>
        public static void SetVisualization(AvatarVisualizationData data, AvatarsAssetsData.HaircutData haircut)
        {
            AvatarsAssetsData.HeadData head = Customization.Heads.FirstOrDefault();
            SetVisualization(data, haircut, head, Customization.BlendShapes);
        }

        /// <summary>
        /// Previews a head with the head's own blend shapes and the current first haircut.
        /// </summary>
        public static void SetVisualization(AvatarVisualizationData data, AvatarsAssetsData.HeadData head)
        {
            AvatarsAssetsData.HaircutData haircut = Customization.Haircuts.FirstOrDefault();
            SetVisualization(data, haircut, head, head._blendShapes);
        }

        public static void SetVisualization(AvatarVisualizationData data, AvatarsAssetsData.PredefinedAvatarData predefined)
        {
            AvatarCustomizationUtil.SetFrom(BufferCustomization, BufferCustomizer, predefined);
            AvatarVisualizationUtil.SetFrom(data, BufferCustomization);
        }

        /// <summary>
        /// Resets the scratch customization before deserializing, so nothing from the previous
        /// scratch use leaks into this result.
        /// </summary>
        public static void SetVisualization(AvatarVisualizationData data, byte[] serializedByIndices)
        {
            AvatarCustomizationUtil.ResetCustomization( BufferCustomization);
            AvatarSerializationUtil.DeserializeByIndices(BufferCustomization, BufferCustomizer, serializedByIndices);
            AvatarVisualizationUtil.SetFrom(data, BufferCustomization);
        }

        /// <summary>
        /// Builds a minimal scratch customization: the given blend shapes, an optional haircut and
        /// head, and the live eyes and prefab index. The scratch BlendShapes array must be at least
        /// as long as the source array.
        /// </summary>
        private static void SetVisualization(AvatarVisualizationData data, AvatarsAssetsData.HaircutData haircut, AvatarsAssetsData.HeadData head, byte[] blendShapes)
        {
            AvatarCustomizationUtil.ResetCustomization(BufferCustomization);
            System.Array.Copy(blendShapes, BufferCustomization.BlendShapes, blendShapes.Length);
            if (haircut != null)
                BufferCustomization.Haircuts.Add(haircut);
            if (head != null)
                BufferCustomization.Heads.Add(head);
            BufferCustomization.Eyes.AddRange(Customization.Eyes);
            BufferCustomization.PrefabIndex = Customization.PrefabIndex;
            AvatarVisualizationUtil.SetFrom(data, BufferCustomization);
        }

        /// <summary>
        /// LateUpdate also calls ProcessLodesIfNeed, and the frame check means the LOD pass runs
        /// once per frame, whichever caller comes first.
        /// </summary>
        private static void CameraMatrixHandler(CameraData data) => ProcessLodesIfNeed();

        /// <summary>
        /// The handler is a static method group, so the removal in OnDisable matches this
        /// subscription.
        /// </summary>
        private void OnEnable()
        {
            CamerasModule.OnCameraMatrixChanged += CameraMatrixHandler;
        }

        private void OnDisable()
        {
            CamerasModule.OnCameraMatrixChanged -= CameraMatrixHandler;
        }

        private void LateUpdate()
        {
            ProcessLodesIfNeed();
        }

        /// <summary>
        /// Each index is used directly as a position in the asset arrays of the current assets
        /// data.
        /// </summary>
        AvatarHolder IAvatarsAssetsProvider.GetAvatarPrefab(short index) => Customizer.AvatarsAssets._avatarPrefabs[index];
        MaterialData IAvatarsAssetsProvider.GetMaterialData(short index) => Customizer.AvatarsAssets._materialObjects[index]._data;
        MeshesData   IAvatarsAssetsProvider.GetMeshesData(  short index) => Customizer.AvatarsAssets._meshesObjects[  index]._data;

        /// <summary>
        /// Uses a linear Contains check, so each kind is added once.
        /// </summary>
        private static void AddUsedBlendShapes<T>(IEnumerable<T> items) where T : AvatarsAssetsData.BaseAvatarItemData
        {
            foreach (T         item in items)
            foreach (BlendShapesKind kind in item._blendShapesKinds)
                if(!UsedBlendShapes.Contains(kind))
                    UsedBlendShapes.Add(kind);
        }

        private static IEnumerable<T> GetItems<T>(IEnumerable<T> items, ICollection<int> ids) where T : AvatarsAssetsData.BaseItemData
            => items.Where(i => ids.Contains(i._id));

        private static IEnumerable<T> GetItems<T>(IEnumerable<T> items, long playerRolesMask) where T : AvatarsAssetsData.BaseItemData
            => items.Where(i => i._playerRolesMask == playerRolesMask);

        /// <summary>
        /// NumCustomizerModeEntered counts entries only; exits do not decrease it.
        /// </summary>
        private static void ChangeCustomizerMode(bool isCustomizerMode)
        {
            IsCustomizerMode = isCustomizerMode;

            if (isCustomizerMode)
            {
                NumCustomizerModeEntered++;
                DisableOtherLights();
                DispatchEnterCustomizerMode();
            }
            else
            {
                EnableOtherLights();
                DispatchExitCustomizerMode();
            }
        }

        /// <summary>
        /// Collects the directional lights that are active at this moment before switching them
        /// off.
        /// </summary>
        private static void DisableOtherLights()
        {
            OtherLights.AddRange(EnvironmentModule.GetActiveDirectional());
            ComponentUtil.SetState(OtherLights, false);
        }

        /// <summary>
        /// Lights are re-enabled before the list is cleared, so the next entry starts with an empty
        /// list.
        /// </summary>
        private static void EnableOtherLights()
        {
            ComponentUtil.SetState(OtherLights, true);
            OtherLights.Clear();
        }

        /// <summary>
        /// Needs a main camera. Each avatar first updates its sorting value from the camera
        /// position; the list is then sorted ascending, so the avatars with the lowest values get
        /// the earliest LOD states.
        /// </summary>
        private static void ProcessLodes()
        {
            Vector3 cameraPosition = CamerasModule.GetMainCamera().transform.position;
            int    numAvatars     = AvatarVisualizers.Count;
            int    numAvatarsDone = 0;

            foreach (AvatarVisualizer avatar in AvatarVisualizers)
                avatar.UpdateLodSortingValue(cameraPosition);

            AvatarVisualizers.Sort(LodComparison);

            for (AvatarLodState lodState = AvatarLodState.Lod0; lodState <= AvatarLodState.Invisible; lodState++)
            {
                int numPasses      = LodStateNumAvatars[RenderingModel.QualityLevel, (int)lodState];
                // numAvatarsLeft is the exclusive end index for this state, clamped to the list
                // size.
                int numAvatarsLeft = Mathf.Min(numAvatars, numAvatarsDone + numPasses);

                for (int i = numAvatarsDone; i < numAvatarsLeft; i++)
                    AvatarVisualizers[i].UpdateLod(lodState);

                // The next state continues from where this one stopped, so each avatar receives
                // exactly one state per pass.
                numAvatarsDone = numAvatarsLeft;
            }
        }

        private static void ProcessLodesIfNeed()
        {
            // Compares against the frame of the last pass so that repeated calls within one frame
            // do no extra work.
            int currentFrame = Time.frameCount;

            if (currentFrame != _lastProcessLodesFrame)
            {
                _lastProcessLodesFrame = currentFrame;
                ProcessLodes();
            }
        }

        /// <summary>
        /// Ascending order, so the avatar with the lowest sorting value ends up at index 0.
        /// </summary>
        private static int LodComparisonImpl(AvatarVisualizer x, AvatarVisualizer y)
            => x.LodSortingValue.CompareTo(y.LodSortingValue);
    }
}
