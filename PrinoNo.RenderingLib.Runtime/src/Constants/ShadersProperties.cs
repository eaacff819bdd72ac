/*
 * Holds the shader property names that the rendering library reads and writes on materials and in
 * global shader state, and turns each name into a Unity property id once. Names are string
 * constants, and each id is a static readonly int computed from its name by Shader.PropertyToID
 * when the class is first used. Where a property comes in three numbered slots, the slot ids are
 * also gathered into three-element arrays so callers can loop over them by index. Private names
 * exist only to build their ids, so code outside this class reaches those properties by id alone.
 * Public names can be used directly as strings or through their ids.
 */
namespace PrinoNo.RenderingLib.Runtime.Constants {
    using UnityEngine;

    /// <summary>
    /// Storage for constant string properties for GLSL (HLSL) shaders.
    /// </summary>
    public static class ShadersProperties {
        #region Default

        /// <summary>
        /// Private names are read only by the id initializers further down, so changing one of
        /// these strings changes which shader property the matching Id field addresses, with no
        /// other edit needed. Each string must match the property name declared in the shader
        /// exactly, including case and the leading underscore. Shader.PropertyToID accepts any
        /// string, so a misspelling still yields a valid id that no shader reads.
        /// </summary>
        private const string BillboardBakingMode = "_BillboardBakingMode";
        private const string BillboardFragBuffer = "_BillboardFragBuffer";
        private const string BillboardStateBuffer = "_BillboardStateBuffer";
        private const string BillboardTriangleBuffer = "_BillboardTriangleBuffer";
        private const string BillboardVertBuffer = "_BillboardVertBuffer";
        /// <summary>
        /// These private names have no prefix tying them to one feature, yet they keep their own
        /// ids (IdNumAngles, IdFrame and so on). Any shader sharing one of these names receives
        /// whatever value is set through that id.
        /// </summary>
        private const string NumAngles = "_NumAngles";
        private const string Frame = "_Frame";
        private const string Offset = "_Offset";
        private const string Power = "_Power";
        private const string UseDecreaseGreen = "_UseDecreaseGreen";
        private const string UseRotate = "_UseRotate";

        /// <summary>
        /// Public names are C# const values, so the compiler copies them into every calling
        /// assembly. Editing one of these strings has no effect on a caller built against the old
        /// value until that caller is recompiled. Static readonly ids are read at run time and do
        /// not have this problem.
        /// </summary>
        public const string MixForBlur = "_MixForBlur";
        public const string Cutoff = "_Cutoff";
        public const string UseAdditiveBlending = "_UseAdditiveBlending";
        public const string LinearDepthOffset = "_LinearDepthOffset";
        public const string BaseMap = "_BaseMap";
        public const string ShaderKind = "_ShaderKind";
        public const string RenderKind = "_RenderKind";
        /// <summary>
        /// These five names are grouped with the other public material properties. Like the rest,
        /// they are plain names that are set by string or by id, and this class gives them no
        /// special handling.
        /// </summary>
        public const string Cull = "_Cull";
        public const string SrcBlend = "_SrcBlend";
        public const string DstBlend = "_DstBlend";
        public const string BlendOp = "_BlendOp";
        public const string ZWrite = "_ZWrite";
        
        /// <summary>
        /// The blur names carry a "_PrinoNo_" prefix, unlike every other name here, so a search for
        /// them has to include that prefix. The editor foldout name is kept private and is reached
        /// only through IdEditorFoldouts.
        /// </summary>
        private const string EditorFoldouts = "_EditorFoldouts";
        private const string PrinoNoBlurStrength = "_PrinoNo_BlurStrength";
        private const string PrinoNoBlurWaveFactors = "_PrinoNo_BlurWaveFactors";

        /// <summary>
        /// These names describe the base surface maps and scales. The simple and extended detail
        /// blocks below repeat several of them under their own prefixes, so a change made to one
        /// layer's name does not carry over to the others.
        /// </summary>
        public const string BumpMap = "_BumpMap";
        public const string UniversalMap = "_UniversalMap";
        public const string HighlightsAndReflections = "_HighlightsAndReflections";
        public const string MetallicScale = "_MetallicScale";
        public const string OcclusionStrength = "_OcclusionStrength";
        public const string SmoothnessScale = "_SmoothnessScale";
        public const string EmissionScale = "_EmissionScale";
        public const string VertexColorUsing = "_VertexColorUsing";
        public const string UvsNormalUniversal = "_UvsNormalUniversal";
        /// <summary>
        /// The C# identifiers end in "Rb" and "Ga", while the strings end in "RB" and "GA". Shader
        /// lookup uses the string, so the casing of the string must follow the shader and the
        /// identifier casing has no effect.
        /// </summary>
        public const string MultiplyUniversalRb = "_MultiplyUniversalRB";
        public const string MultiplyUniversalGa = "_MultiplyUniversalGA";

        /// <summary>
        /// "_Coloring" is a single name with no slot number. The numbered names that follow come in
        /// slots 0, 1 and 2, and their ids are collected into arrays whose index equals that slot
        /// number.
        /// </summary>
        public const string Coloring = "_Coloring";

        /// <summary>
        /// "_BaseColor0" to "_BaseColor2" are separate properties from the unnumbered "_BaseColor"
        /// declared near the end of this region. Setting one of them does not set the other.
        /// </summary>
        public const string BaseColor0 = "_BaseColor0";
        public const string BaseColor1 = "_BaseColor1";
        public const string BaseColor2 = "_BaseColor2";

        /// <summary>
        /// Slot 0 of the base coloring group has six names: source color, source HSV min and max,
        /// target HSV min and max, and sharpness. Slots 1 and 2 repeat the same six names with a
        /// different digit. Adding a field to one slot means adding it to all three and to the
        /// matching id array, or index-based loops will miss it.
        /// </summary>
        public const string SourceColor0 = "_SourceColor0";
        public const string SourceHsvMin0 = "_SourceHsvMin0";
        public const string SourceHsvMax0 = "_SourceHsvMax0";
        public const string TargetHsvMin0 = "_TargetHsvMin0";
        public const string TargetHsvMax0 = "_TargetHsvMax0";
        public const string ColoringSharpness0 = "_ColoringSharpness0";

        /// <summary>
        /// Slot 1 names are read through index 1 of each base coloring id array. For example,
        /// IdSourceHsvMin[1] is the id of "_SourceHsvMin1".
        /// </summary>
        public const string SourceColor1 = "_SourceColor1";
        public const string SourceHsvMin1 = "_SourceHsvMin1";
        public const string SourceHsvMax1 = "_SourceHsvMax1";
        public const string TargetHsvMin1 = "_TargetHsvMin1";
        public const string TargetHsvMax1 = "_TargetHsvMax1";
        public const string ColoringSharpness1 = "_ColoringSharpness1";

        /// <summary>
        /// Slot 2 is the last slot. The base coloring id arrays have exactly three entries, so
        /// indices 0 to 2 are the only valid ones, and index 3 throws IndexOutOfRangeException.
        /// </summary>
        public const string SourceColor2 = "_SourceColor2";
        public const string SourceHsvMin2 = "_SourceHsvMin2";
        public const string SourceHsvMax2 = "_SourceHsvMax2";
        public const string TargetHsvMin2 = "_TargetHsvMin2";
        public const string TargetHsvMax2 = "_TargetHsvMax2";
        public const string ColoringSharpness2 = "_ColoringSharpness2";

        public const string UseDetails = "_UseDetails";
        /// <summary>
        /// The identifier says "Uv2" while the string says "UV2". Only the string matters to the
        /// shader.
        /// </summary>
        public const string UseUv2ForDetails = "_UseUV2ForDetails";

        /// <summary>
        /// The simple detail layer has its own switch, factors, normal, metallic, smoothness and
        /// emission scales, blending and map. Its switch is named "_UseSimpleDetail", while the
        /// extended layer's switch below is "_ExtendedDetail" with no "Use" prefix. Code that
        /// builds names from one layer's pattern cannot derive the other layer's names.
        /// </summary>
        public const string UseSimpleDetail = "_UseSimpleDetail";
        public const string SimpleDetailFactors = "_SimpleDetailFactors";
        public const string SimpleDetailNormal = "_SimpleDetailNormal";
        public const string SimpleDetailMetallicScale = "_SimpleDetailMetallicScale";
        public const string SimpleDetailSmoothnessScale = "_SimpleDetailSmoothnessScale";
        public const string SimpleDetailEmissionScale = "_SimpleDetailEmissionScale";
        public const string SimpleDetailBlending = "_SimpleDetailBlending";

        /// <summary>
        /// The simple detail coloring group mirrors the base coloring group name for name. The only
        /// difference is the "SimpleDetail" prefix, so one loop can fill either group by switching
        /// which set of arrays it indexes.
        /// </summary>
        public const string SimpleDetailColoring = "_SimpleDetailColoring";

        /// <summary>
        /// These three detail colors are gathered below into IdSimpleDetailColors in slot order 0,
        /// 1, 2.
        /// </summary>
        public const string SimpleDetailColor0 = "_SimpleDetailColor0";
        public const string SimpleDetailColor1 = "_SimpleDetailColor1";
        public const string SimpleDetailColor2 = "_SimpleDetailColor2";

        /// <summary>
        /// Slot 0 of the simple detail coloring group follows the same six-name pattern as the base
        /// group.
        /// </summary>
        public const string SimpleDetailSourceColor0 = "_SimpleDetailSourceColor0";
        public const string SimpleDetailSourceHsvMin0 = "_SimpleDetailSourceHsvMin0";
        public const string SimpleDetailSourceHsvMax0 = "_SimpleDetailSourceHsvMax0";
        public const string SimpleDetailTargetHsvMin0 = "_SimpleDetailTargetHsvMin0";
        public const string SimpleDetailTargetHsvMax0 = "_SimpleDetailTargetHsvMax0";
        public const string SimpleDetailColoringSharpness0 = "_SimpleDetailColoringSharpness0";

        /// <summary>
        /// Slot 1 of the simple detail coloring group is read through index 1 of the simple detail
        /// id arrays.
        /// </summary>
        public const string SimpleDetailSourceColor1 = "_SimpleDetailSourceColor1";
        public const string SimpleDetailSourceHsvMin1 = "_SimpleDetailSourceHsvMin1";
        public const string SimpleDetailSourceHsvMax1 = "_SimpleDetailSourceHsvMax1";
        public const string SimpleDetailTargetHsvMin1 = "_SimpleDetailTargetHsvMin1";
        public const string SimpleDetailTargetHsvMax1 = "_SimpleDetailTargetHsvMax1";
        public const string SimpleDetailColoringSharpness1 = "_SimpleDetailColoringSharpness1";

        /// <summary>
        /// Slot 2 of the simple detail coloring group is read through index 2, the last index of
        /// the simple detail id arrays.
        /// </summary>
        public const string SimpleDetailSourceColor2 = "_SimpleDetailSourceColor2";
        public const string SimpleDetailSourceHsvMin2 = "_SimpleDetailSourceHsvMin2";
        public const string SimpleDetailSourceHsvMax2 = "_SimpleDetailSourceHsvMax2";
        public const string SimpleDetailTargetHsvMin2 = "_SimpleDetailTargetHsvMin2";
        public const string SimpleDetailTargetHsvMax2 = "_SimpleDetailTargetHsvMax2";
        public const string SimpleDetailColoringSharpness2 = "_SimpleDetailColoringSharpness2";

        /// <summary>
        /// The simple layer has this single map name. The extended layer below has three maps: the
        /// main map, a bump map and a universal map.
        /// </summary>
        public const string SimpleDetailMap = "_SimpleDetailMap";

        /// <summary>
        /// The extended detail layer has more settings than the simple one: occlusion strength,
        /// separate albedo, bump and universal factor scales, and bump and universal maps. Code
        /// shared between the two layers cannot assume the same set of properties.
        /// </summary>
        public const string ExtendedDetail = "_ExtendedDetail";
        public const string ExtendedDetailFactors = "_ExtendedDetailFactors";
        public const string ExtendedDetailNormal = "_ExtendedDetailNormal";
        public const string ExtendedDetailMetallicScale = "_ExtendedDetailMetallicScale";
        public const string ExtendedDetailOcclusionStrength = "_ExtendedDetailOcclusionStrength";
        public const string ExtendedDetailSmoothnessScale = "_ExtendedDetailSmoothnessScale";
        public const string ExtendedDetailEmissionScale = "_ExtendedDetailEmissionScale";
        public const string ExtendedDetailAlbedoFactorScale = "_ExtendedDetailAlbedoFactorScale";
        public const string ExtendedDetailBumpFactorScale = "_ExtendedDetailBumpFactorScale";
        public const string ExtendedDetailUniversalFactorScale = "_ExtendedDetailUniversalFactorScale";
        public const string ExtendedDetailBlending = "_ExtendedDetailBlending";

        /// <summary>
        /// The extended detail coloring group follows the same six-names-per-slot, three-slot
        /// layout as the base and simple detail groups.
        /// </summary>
        public const string ExtendedDetailColoring = "_ExtendedDetailColoring";

        public const string ExtendedDetailColor0 = "_ExtendedDetailColor0";
        public const string ExtendedDetailColor1 = "_ExtendedDetailColor1";
        public const string ExtendedDetailColor2 = "_ExtendedDetailColor2";

        /// <summary>
        /// Slot 0 of the extended detail coloring group lines up with index 0 of the
        /// IdExtendedDetail arrays below.
        /// </summary>
        public const string ExtendedDetailSourceColor0 = "_ExtendedDetailSourceColor0";
        public const string ExtendedDetailSourceHsvMin0 = "_ExtendedDetailSourceHsvMin0";
        public const string ExtendedDetailSourceHsvMax0 = "_ExtendedDetailSourceHsvMax0";
        public const string ExtendedDetailTargetHsvMin0 = "_ExtendedDetailTargetHsvMin0";
        public const string ExtendedDetailTargetHsvMax0 = "_ExtendedDetailTargetHsvMax0";
        public const string ExtendedDetailColoringSharpness0 = "_ExtendedDetailColoringSharpness0";

        /// <summary>
        /// Slot 1 of the extended detail coloring group lines up with index 1 of the
        /// IdExtendedDetail arrays.
        /// </summary>
        public const string ExtendedDetailSourceColor1 = "_ExtendedDetailSourceColor1";
        public const string ExtendedDetailSourceHsvMin1 = "_ExtendedDetailSourceHsvMin1";
        public const string ExtendedDetailSourceHsvMax1 = "_ExtendedDetailSourceHsvMax1";
        public const string ExtendedDetailTargetHsvMin1 = "_ExtendedDetailTargetHsvMin1";
        public const string ExtendedDetailTargetHsvMax1 = "_ExtendedDetailTargetHsvMax1";
        public const string ExtendedDetailColoringSharpness1 = "_ExtendedDetailColoringSharpness1";

        /// <summary>
        /// Slot 2 of the extended detail coloring group lines up with index 2, the last index of
        /// the IdExtendedDetail arrays.
        /// </summary>
        public const string ExtendedDetailSourceColor2 = "_ExtendedDetailSourceColor2";
        public const string ExtendedDetailSourceHsvMin2 = "_ExtendedDetailSourceHsvMin2";
        public const string ExtendedDetailSourceHsvMax2 = "_ExtendedDetailSourceHsvMax2";
        public const string ExtendedDetailTargetHsvMin2 = "_ExtendedDetailTargetHsvMin2";
        public const string ExtendedDetailTargetHsvMax2 = "_ExtendedDetailTargetHsvMax2";
        public const string ExtendedDetailColoringSharpness2 = "_ExtendedDetailColoringSharpness2";

        /// <summary>
        /// The extended detail layer's three maps each have their own id. None of them is collected
        /// into an array.
        /// </summary>
        public const string ExtendedDetailMap = "_ExtendedDetailMap";
        public const string ExtendedDetailBumpMap = "_ExtendedDetailBumpMap";
        public const string ExtendedDetailUniversalMap = "_ExtendedDetailUniversalMap";

        public const string ReceiveShadows = "_ReceiveShadows";

        /// <summary>
        /// These private names are reachable only through IdClipSpaceMultiplier, IdLastFrame,
        /// IdStatesBuffer, IdVerticesBuffer and IdZonesOffsets.
        /// </summary>
        private const string ClipSpaceMultiplier = "_ClipSpaceMultiplier";
        private const string LastFrame = "_LastFrame";
        private const string StatesBuffer = "_StatesBuffer";
        private const string VerticesBuffer = "_VerticesBuffer";
        private const string ZonesOffsets = "_ZonesOffsets";

        /// <summary>
        /// The camera color and opaque names are public but have no matching id in this class.
        /// Callers that need an id for them must compute it themselves with Shader.PropertyToID.
        /// "_CameraOpaqueTexture" and "_CameraDepthTexture" are the global texture names Unity's
        /// Universal Render Pipeline uses for the camera's opaque color and depth copies.
        /// </summary>
        public const string UnityCameraColor = "_CameraColorTexture";
        public const string UnityCameraOpaque = "_CameraOpaqueTexture";
        /// <summary>
        /// The depth name is private, and its id is published as IdCameraDepthTexture, which is not
        /// named like the constant. A search for "UnityCameraDepth" from outside the class will not
        /// find the id.
        /// </summary>
        private const string UnityCameraDepth = "_CameraDepthTexture";
        private const string UnityScaleBiasRt = "_ScaleBiasRt";

        /// <summary>
        /// These names are private and are reached only through IdMetallic, IdMetallicGlossMap,
        /// IdOcclusionMap, IdSmoothness and IdEmissionMap.
        /// </summary>
        private const string Metallic = "_Metallic";
        private const string MetallicGlossMap = "_MetallicGlossMap";
        private const string OcclusionMap = "_OcclusionMap";
        private const string Smoothness = "_Smoothness";
        private const string EmissionMap = "_EmissionMap";
        
        /// <summary>
        /// "_BaseColor" is public with no id in this class, so callers address it by string. It is
        /// separate from the numbered "_BaseColor0" to "_BaseColor2".
        /// </summary>
        public const string BaseColor = "_BaseColor";

        /// <summary>
        /// Both of these switches have ids at the end of the class.
        /// </summary>
        public const string UseVertexColor = "_UseVertexColor";
        public const string UseTexture = "_UseTexture";

        #endregion

        #region Property Ids

        /// <summary>
        /// Static field initializers run once, in the order they appear in the file, when the class
        /// is first used. Shader.PropertyToID returns the same int for the same string for the rest
        /// of the session. Ids can differ between sessions, so they should never be saved to disk
        /// or into assets.
        /// </summary>
        public static readonly int IdBillboardBakingMode = Shader.PropertyToID(BillboardBakingMode);
        public static readonly int IdBillboardFragBuffer = Shader.PropertyToID(BillboardFragBuffer);
        public static readonly int IdBillboardStateBuffer = Shader.PropertyToID(BillboardStateBuffer);
        public static readonly int IdBillboardTriangleBuffer = Shader.PropertyToID(BillboardTriangleBuffer);
        public static readonly int IdBillboardVertBuffer = Shader.PropertyToID(BillboardVertBuffer);
        public static readonly int IdNumAngles = Shader.PropertyToID(NumAngles);
        public static readonly int IdFrame = Shader.PropertyToID(Frame);
        public static readonly int IdOffset = Shader.PropertyToID(Offset);
        public static readonly int IdPower = Shader.PropertyToID(Power);
        public static readonly int IdUseDecreaseGreen = Shader.PropertyToID(UseDecreaseGreen);
        public static readonly int IdUseRotate = Shader.PropertyToID(UseRotate);

        /// <summary>
        /// Each id addresses the same property as its public string. For example, passing IdCutoff
        /// or passing "_Cutoff" to a Material setter changes the same value, and the int form skips
        /// the string lookup on each call.
        /// </summary>
        public static readonly int IdMixForBlur = Shader.PropertyToID(MixForBlur);
        public static readonly int IdCutoff = Shader.PropertyToID(Cutoff);
        public static readonly int IdUseAdditiveBlending = Shader.PropertyToID(UseAdditiveBlending);
        public static readonly int IdLinearDepthOffset = Shader.PropertyToID(LinearDepthOffset);
        public static readonly int IdBaseMap = Shader.PropertyToID(BaseMap);
        public static readonly int IdShaderKind = Shader.PropertyToID(ShaderKind);
        public static readonly int IdRenderKind = Shader.PropertyToID(RenderKind);
        public static readonly int IdCull = Shader.PropertyToID(Cull);
        public static readonly int IdSrcBlend = Shader.PropertyToID(SrcBlend);
        public static readonly int IdDstBlend = Shader.PropertyToID(DstBlend);
        public static readonly int IdBlendOp = Shader.PropertyToID(BlendOp);
        public static readonly int IdZWrite = Shader.PropertyToID(ZWrite);
        
        /// <summary>
        /// IdEditorFoldouts is public even though its name is private. Code outside the class can
        /// read and write this property by id only.
        /// </summary>
        public static readonly int IdEditorFoldouts = Shader.PropertyToID(EditorFoldouts);
        public static readonly int IdPrinoNoBlurStrength = Shader.PropertyToID(PrinoNoBlurStrength);
        public static readonly int IdPrinoNoBlurWaveFactors = Shader.PropertyToID(PrinoNoBlurWaveFactors);

        public static readonly int IdBumpMap = Shader.PropertyToID(BumpMap);
        public static readonly int IdUniversalMap = Shader.PropertyToID(UniversalMap);
        public static readonly int IdHighlightsAndReflections = Shader.PropertyToID(HighlightsAndReflections);
        public static readonly int IdMetallicScale = Shader.PropertyToID(MetallicScale);
        public static readonly int IdOcclusionStrength = Shader.PropertyToID(OcclusionStrength);
        public static readonly int IdSmoothnessScale = Shader.PropertyToID(SmoothnessScale);
        public static readonly int IdEmissionScale = Shader.PropertyToID(EmissionScale);
        public static readonly int IdVertexColorUsing = Shader.PropertyToID(VertexColorUsing);
        public static readonly int IdUvsNormalUniversal = Shader.PropertyToID(UvsNormalUniversal);
        public static readonly int IdMultiplyUniversalRb = Shader.PropertyToID(MultiplyUniversalRb);
        public static readonly int IdMultiplyUniversalGa = Shader.PropertyToID(MultiplyUniversalGa);

        public static readonly int IdColoring = Shader.PropertyToID(Coloring);

        /// <summary>
        /// The three ids below are computed before IdBaseColors, which depends on that order.
        /// </summary>
        public static readonly int IdBaseColor0 = Shader.PropertyToID(BaseColor0);
        public static readonly int IdBaseColor1 = Shader.PropertyToID(BaseColor1);
        public static readonly int IdBaseColor2 = Shader.PropertyToID(BaseColor2);
        /// <summary>
        /// C# runs static initializers in the order they appear in the file. If this array were
        /// moved above the three fields it copies, it would capture their default value 0 instead
        /// of real ids. Readonly fixes only the array reference, so any code that writes into an
        /// element changes it for every other reader.
        /// </summary>
        public static readonly int[] IdBaseColors = {IdBaseColor0, IdBaseColor1, IdBaseColor2};

        /// <summary>
        /// Slot 0 ids for the base coloring group are computed in the same order as their names.
        /// </summary>
        public static readonly int IdSourceColor0 = Shader.PropertyToID(SourceColor0);
        public static readonly int IdSourceHsvMin0 = Shader.PropertyToID(SourceHsvMin0);
        public static readonly int IdSourceHsvMax0 = Shader.PropertyToID(SourceHsvMax0);
        public static readonly int IdTargetHsvMin0 = Shader.PropertyToID(TargetHsvMin0);
        public static readonly int IdTargetHsvMax0 = Shader.PropertyToID(TargetHsvMax0);
        public static readonly int IdColoringSharpness0 = Shader.PropertyToID(ColoringSharpness0);

        public static readonly int IdSourceColor1 = Shader.PropertyToID(SourceColor1);
        public static readonly int IdSourceHsvMin1 = Shader.PropertyToID(SourceHsvMin1);
        public static readonly int IdSourceHsvMax1 = Shader.PropertyToID(SourceHsvMax1);
        public static readonly int IdTargetHsvMin1 = Shader.PropertyToID(TargetHsvMin1);
        public static readonly int IdTargetHsvMax1 = Shader.PropertyToID(TargetHsvMax1);
        public static readonly int IdColoringSharpness1 = Shader.PropertyToID(ColoringSharpness1);

        public static readonly int IdSourceColor2 = Shader.PropertyToID(SourceColor2);
        public static readonly int IdSourceHsvMin2 = Shader.PropertyToID(SourceHsvMin2);
        public static readonly int IdSourceHsvMax2 = Shader.PropertyToID(SourceHsvMax2);
        public static readonly int IdTargetHsvMin2 = Shader.PropertyToID(TargetHsvMin2);
        public static readonly int IdTargetHsvMax2 = Shader.PropertyToID(TargetHsvMax2);
        public static readonly int IdColoringSharpness2 = Shader.PropertyToID(ColoringSharpness2);

        /// <summary>
        /// The six arrays are parallel: one index i selects slot i in each of them. For i = 2,
        /// IdSourceColors[2], IdSourceHsvMin[2], IdSourceHsvMax[2], IdTargetHsvMin[2],
        /// IdTargetHsvMax[2] and IdColoringSharpness[2] are the ids of "_SourceColor2",
        /// "_SourceHsvMin2", "_SourceHsvMax2", "_TargetHsvMin2", "_TargetHsvMax2" and
        /// "_ColoringSharpness2". Each array has exactly three elements.
        /// </summary>
        public static readonly int[] IdSourceColors = {IdSourceColor0, IdSourceColor1, IdSourceColor2};
        public static readonly int[] IdSourceHsvMin = {IdSourceHsvMin0, IdSourceHsvMin1, IdSourceHsvMin2};
        public static readonly int[] IdSourceHsvMax = {IdSourceHsvMax0, IdSourceHsvMax1, IdSourceHsvMax2};
        public static readonly int[] IdTargetHsvMin = {IdTargetHsvMin0, IdTargetHsvMin1, IdTargetHsvMin2};
        public static readonly int[] IdTargetHsvMax = {IdTargetHsvMax0, IdTargetHsvMax1, IdTargetHsvMax2};
        /// <summary>
        /// This array also has to stay below every slot id it copies; otherwise it would hold zeros
        /// instead of real ids.
        /// </summary>
        public static readonly int[] IdColoringSharpness = {IdColoringSharpness0, IdColoringSharpness1, IdColoringSharpness2};

        /// <summary>
        /// The shared detail switches have single ids with no slot arrays.
        /// </summary>
        public static readonly int IdUseDetails = Shader.PropertyToID(UseDetails);
        public static readonly int IdUseUv2ForDetails = Shader.PropertyToID(UseUv2ForDetails);

        public static readonly int IdUseSimpleDetail = Shader.PropertyToID(UseSimpleDetail);
        public static readonly int IdSimpleDetailFactors = Shader.PropertyToID(SimpleDetailFactors);
        public static readonly int IdSimpleDetailNormal = Shader.PropertyToID(SimpleDetailNormal);
        public static readonly int IdSimpleDetailMetallicScale = Shader.PropertyToID(SimpleDetailMetallicScale);
        public static readonly int IdSimpleDetailSmoothnessScale = Shader.PropertyToID(SimpleDetailSmoothnessScale);
        public static readonly int IdSimpleDetailEmissionScale = Shader.PropertyToID(SimpleDetailEmissionScale);
        public static readonly int IdSimpleDetailBlending = Shader.PropertyToID(SimpleDetailBlending);

        public static readonly int IdSimpleDetailColoring = Shader.PropertyToID(SimpleDetailColoring);

        public static readonly int IdSimpleDetailColor0 = Shader.PropertyToID(SimpleDetailColor0);
        public static readonly int IdSimpleDetailColor1 = Shader.PropertyToID(SimpleDetailColor1);
        public static readonly int IdSimpleDetailColor2 = Shader.PropertyToID(SimpleDetailColor2);
        /// <summary>
        /// IdSimpleDetailColors keeps the same slot order as the base arrays. Index 1 is the id of
        /// "_SimpleDetailColor1".
        /// </summary>
        public static readonly int[] IdSimpleDetailColors = {IdSimpleDetailColor0, IdSimpleDetailColor1, IdSimpleDetailColor2};

        /// <summary>
        /// Slot 0 ids for the simple detail coloring group.
        /// </summary>
        public static readonly int IdSimpleDetailSourceColor0 = Shader.PropertyToID(SimpleDetailSourceColor0);
        public static readonly int IdSimpleDetailSourceHsvMin0 = Shader.PropertyToID(SimpleDetailSourceHsvMin0);
        public static readonly int IdSimpleDetailSourceHsvMax0 = Shader.PropertyToID(SimpleDetailSourceHsvMax0);
        public static readonly int IdSimpleDetailTargetHsvMin0 = Shader.PropertyToID(SimpleDetailTargetHsvMin0);
        public static readonly int IdSimpleDetailTargetHsvMax0 = Shader.PropertyToID(SimpleDetailTargetHsvMax0);
        public static readonly int IdSimpleDetailColoringSharpness0 = Shader.PropertyToID(SimpleDetailColoringSharpness0);

        public static readonly int IdSimpleDetailSourceColor1 = Shader.PropertyToID(SimpleDetailSourceColor1);
        public static readonly int IdSimpleDetailSourceHsvMin1 = Shader.PropertyToID(SimpleDetailSourceHsvMin1);
        public static readonly int IdSimpleDetailSourceHsvMax1 = Shader.PropertyToID(SimpleDetailSourceHsvMax1);
        public static readonly int IdSimpleDetailTargetHsvMin1 = Shader.PropertyToID(SimpleDetailTargetHsvMin1);
        public static readonly int IdSimpleDetailTargetHsvMax1 = Shader.PropertyToID(SimpleDetailTargetHsvMax1);
        public static readonly int IdSimpleDetailColoringSharpness1 = Shader.PropertyToID(SimpleDetailColoringSharpness1);

        public static readonly int IdSimpleDetailSourceColor2 = Shader.PropertyToID(SimpleDetailSourceColor2);
        public static readonly int IdSimpleDetailSourceHsvMin2 = Shader.PropertyToID(SimpleDetailSourceHsvMin2);
        public static readonly int IdSimpleDetailSourceHsvMax2 = Shader.PropertyToID(SimpleDetailSourceHsvMax2);
        public static readonly int IdSimpleDetailTargetHsvMin2 = Shader.PropertyToID(SimpleDetailTargetHsvMin2);
        public static readonly int IdSimpleDetailTargetHsvMax2 = Shader.PropertyToID(SimpleDetailTargetHsvMax2);
        public static readonly int IdSimpleDetailColoringSharpness2 = Shader.PropertyToID(SimpleDetailColoringSharpness2);

        /// <summary>
        /// These six simple detail arrays are parallel to each other and indexed like the base
        /// coloring arrays. They must stay below the eighteen slot ids above them so that those ids
        /// are set before being copied in.
        /// </summary>
        public static readonly int[] IdSimpleDetailSourceColors = {IdSimpleDetailSourceColor0, IdSimpleDetailSourceColor1, IdSimpleDetailSourceColor2};
        public static readonly int[] IdSimpleDetailSourceHsvMin = {IdSimpleDetailSourceHsvMin0, IdSimpleDetailSourceHsvMin1, IdSimpleDetailSourceHsvMin2};
        public static readonly int[] IdSimpleDetailSourceHsvMax = {IdSimpleDetailSourceHsvMax0, IdSimpleDetailSourceHsvMax1, IdSimpleDetailSourceHsvMax2};
        public static readonly int[] IdSimpleDetailTargetHsvMin = {IdSimpleDetailTargetHsvMin0, IdSimpleDetailTargetHsvMin1, IdSimpleDetailTargetHsvMin2};
        public static readonly int[] IdSimpleDetailTargetHsvMax = {IdSimpleDetailTargetHsvMax0, IdSimpleDetailTargetHsvMax1, IdSimpleDetailTargetHsvMax2};
        public static readonly int[] IdSimpleDetailColoringSharpness = {IdSimpleDetailColoringSharpness0, IdSimpleDetailColoringSharpness1, IdSimpleDetailColoringSharpness2};

        /// <summary>
        /// The simple detail map id is a single value, not part of any slot array.
        /// </summary>
        public static readonly int IdSimpleDetailMap = Shader.PropertyToID(SimpleDetailMap);

        /// <summary>
        /// The extended detail scalar and toggle ids match the extended block of names one to one.
        /// </summary>
        public static readonly int IdExtendedDetail = Shader.PropertyToID(ExtendedDetail);
        public static readonly int IdExtendedDetailFactors = Shader.PropertyToID(ExtendedDetailFactors);
        public static readonly int IdExtendedDetailNormal = Shader.PropertyToID(ExtendedDetailNormal);
        public static readonly int IdExtendedDetailMetallicScale = Shader.PropertyToID(ExtendedDetailMetallicScale);
        public static readonly int IdExtendedDetailOcclusionStrength = Shader.PropertyToID(ExtendedDetailOcclusionStrength);
        public static readonly int IdExtendedDetailSmoothnessScale = Shader.PropertyToID(ExtendedDetailSmoothnessScale);
        public static readonly int IdExtendedDetailEmissionScale = Shader.PropertyToID(ExtendedDetailEmissionScale);
        public static readonly int IdExtendedDetailAlbedoFactorScale = Shader.PropertyToID(ExtendedDetailAlbedoFactorScale);
        public static readonly int IdExtendedDetailBumpFactorScale = Shader.PropertyToID(ExtendedDetailBumpFactorScale);
        public static readonly int IdExtendedDetailUniversalFactorScale = Shader.PropertyToID(ExtendedDetailUniversalFactorScale);
        public static readonly int IdExtendedDetailBlending = Shader.PropertyToID(ExtendedDetailBlending);

        public static readonly int IdExtendedDetailColoring = Shader.PropertyToID(ExtendedDetailColoring);

        public static readonly int IdExtendedDetailColor0 = Shader.PropertyToID(ExtendedDetailColor0);
        public static readonly int IdExtendedDetailColor1 = Shader.PropertyToID(ExtendedDetailColor1);
        public static readonly int IdExtendedDetailColor2 = Shader.PropertyToID(ExtendedDetailColor2);
        /// <summary>
        /// IdExtendedDetailColors is built from the three ids just above it, so those three lines
        /// must stay above this one.
        /// </summary>
        public static readonly int[] IdExtendedDetailColors = {IdExtendedDetailColor0, IdExtendedDetailColor1, IdExtendedDetailColor2};

        /// <summary>
        /// Slot 0 ids for the extended detail coloring group.
        /// </summary>
        public static readonly int IdExtendedDetailSourceColor0 = Shader.PropertyToID(ExtendedDetailSourceColor0);
        public static readonly int IdExtendedDetailSourceHsvMin0 = Shader.PropertyToID(ExtendedDetailSourceHsvMin0);
        public static readonly int IdExtendedDetailSourceHsvMax0 = Shader.PropertyToID(ExtendedDetailSourceHsvMax0);
        public static readonly int IdExtendedDetailTargetHsvMin0 = Shader.PropertyToID(ExtendedDetailTargetHsvMin0);
        public static readonly int IdExtendedDetailTargetHsvMax0 = Shader.PropertyToID(ExtendedDetailTargetHsvMax0);
        public static readonly int IdExtendedDetailColoringSharpness0 = Shader.PropertyToID(ExtendedDetailColoringSharpness0);

        public static readonly int IdExtendedDetailSourceColor1 = Shader.PropertyToID(ExtendedDetailSourceColor1);
        public static readonly int IdExtendedDetailSourceHsvMin1 = Shader.PropertyToID(ExtendedDetailSourceHsvMin1);
        public static readonly int IdExtendedDetailSourceHsvMax1 = Shader.PropertyToID(ExtendedDetailSourceHsvMax1);
        public static readonly int IdExtendedDetailTargetHsvMin1 = Shader.PropertyToID(ExtendedDetailTargetHsvMin1);
        public static readonly int IdExtendedDetailTargetHsvMax1 = Shader.PropertyToID(ExtendedDetailTargetHsvMax1);
        public static readonly int IdExtendedDetailColoringSharpness1 = Shader.PropertyToID(ExtendedDetailColoringSharpness1);

        public static readonly int IdExtendedDetailSourceColor2 = Shader.PropertyToID(ExtendedDetailSourceColor2);
        public static readonly int IdExtendedDetailSourceHsvMin2 = Shader.PropertyToID(ExtendedDetailSourceHsvMin2);
        public static readonly int IdExtendedDetailSourceHsvMax2 = Shader.PropertyToID(ExtendedDetailSourceHsvMax2);
        public static readonly int IdExtendedDetailTargetHsvMin2 = Shader.PropertyToID(ExtendedDetailTargetHsvMin2);
        public static readonly int IdExtendedDetailTargetHsvMax2 = Shader.PropertyToID(ExtendedDetailTargetHsvMax2);
        public static readonly int IdExtendedDetailColoringSharpness2 = Shader.PropertyToID(ExtendedDetailColoringSharpness2);

        /// <summary>
        /// These six extended detail arrays follow the same index rule as the base and simple
        /// detail arrays. A loop over indices 0 to 2 can switch between the three groups just by
        /// choosing which set of arrays it reads.
        /// </summary>
        public static readonly int[] IdExtendedDetailSourceColors = {IdExtendedDetailSourceColor0, IdExtendedDetailSourceColor1, IdExtendedDetailSourceColor2};
        public static readonly int[] IdExtendedDetailSourceHsvMin = {IdExtendedDetailSourceHsvMin0, IdExtendedDetailSourceHsvMin1, IdExtendedDetailSourceHsvMin2};
        public static readonly int[] IdExtendedDetailSourceHsvMax = {IdExtendedDetailSourceHsvMax0, IdExtendedDetailSourceHsvMax1, IdExtendedDetailSourceHsvMax2};
        public static readonly int[] IdExtendedDetailTargetHsvMin = {IdExtendedDetailTargetHsvMin0, IdExtendedDetailTargetHsvMin1, IdExtendedDetailTargetHsvMin2};
        public static readonly int[] IdExtendedDetailTargetHsvMax = {IdExtendedDetailTargetHsvMax0, IdExtendedDetailTargetHsvMax1, IdExtendedDetailTargetHsvMax2};
        public static readonly int[] IdExtendedDetailColoringSharpness = {IdExtendedDetailColoringSharpness0, IdExtendedDetailColoringSharpness1, IdExtendedDetailColoringSharpness2};

        /// <summary>
        /// The three extended detail map ids are separate fields, not an array.
        /// </summary>
        public static readonly int IdExtendedDetailMap = Shader.PropertyToID(ExtendedDetailMap);
        public static readonly int IdExtendedDetailBumpMap = Shader.PropertyToID(ExtendedDetailBumpMap);
        public static readonly int IdExtendedDetailUniversalMap = Shader.PropertyToID(ExtendedDetailUniversalMap);

        /// <summary>
        /// The receive-shadows id is built from the public "_ReceiveShadows" name.
        /// </summary>
        public static readonly int IdReceiveShadows = Shader.PropertyToID(ReceiveShadows);

        /// <summary>
        /// These ids are public even though their names are private, so code outside this class can
        /// only address these properties by int.
        /// </summary>
        public static readonly int IdClipSpaceMultiplier = Shader.PropertyToID(ClipSpaceMultiplier);
        public static readonly int IdLastFrame = Shader.PropertyToID(LastFrame);
        public static readonly int IdStatesBuffer = Shader.PropertyToID(StatesBuffer);
        public static readonly int IdVerticesBuffer = Shader.PropertyToID(VerticesBuffer);
        public static readonly int IdZonesOffsets = Shader.PropertyToID(ZonesOffsets);

        /// <summary>
        /// These ids come from the private camera depth and scale-bias names.
        /// </summary>
        public static readonly int IdCameraDepthTexture = Shader.PropertyToID(UnityCameraDepth);
        public static readonly int IdScaleBiasRt = Shader.PropertyToID(UnityScaleBiasRt);

        /// <summary>
        /// These five ids are the only way outside code can reach the private metallic, gloss map,
        /// occlusion map, smoothness and emission map names.
        /// </summary>
        public static readonly int IdMetallic = Shader.PropertyToID(Metallic);
        public static readonly int IdMetallicGlossMap = Shader.PropertyToID(MetallicGlossMap);
        public static readonly int IdOcclusionMap = Shader.PropertyToID(OcclusionMap);
        public static readonly int IdSmoothness = Shader.PropertyToID(Smoothness);
        public static readonly int IdEmissionMap = Shader.PropertyToID(EmissionMap);
        
        /// <summary>
        /// These are the last ids to be set when the class is first used.
        /// </summary>
        public static readonly int IdUseVertexColor = Shader.PropertyToID(UseVertexColor);
        public static readonly int IdUseTexture = Shader.PropertyToID(UseTexture);

        #endregion
    }
}
