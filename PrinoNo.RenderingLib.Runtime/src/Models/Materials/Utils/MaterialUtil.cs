/*
 * Reads and writes material properties through IDs from ShadersProperties. Setters that toggle a
 * feature also switch the matching material keyword. Setters that affect sorting end by
 * recomputing renderQueue through RenderQueueUtil, which reads back the int properties just
 * written, so each SetInt has to come before UpdateRenderQueue. ChangeRenderKind also sets blend
 * factors, ZWrite and the RenderType tag. The color setters move the stored HSV target range so it
 * is centered on the new color.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Constants;
using PrinoNo.RenderingLib.Runtime.Model.Utils;
using PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations;
using UnityEngine;
using UnityEngine.Rendering;

namespace PrinoNo.RenderingLib.Runtime.Models.Materials.Utils
{
    public static class MaterialUtil
    {
        /// <summary>
        /// Index picks one of the base color slots in ShadersProperties.IdBaseColors and is not
        /// range-checked here. Unlike the getters below, a missing property is not guarded.
        /// </summary>
        public static Color GetBaseColor(Material material, int index) =>
            material.GetColor(ShadersProperties.IdBaseColors[index]);

        /// <summary>
        /// Falls back to defaultValue when the material's shader lacks the property, so it can be
        /// called on any material; GetInt and GetVector follow the same rule.
        /// </summary>
        public static float GetFloat(Material material, int id, float defaultValue) =>
            material.HasProperty(id)
                ? material.GetFloat(id)
                : defaultValue;

        public static int GetInt(Material material, int id, int defaultValue) =>
            material.HasProperty(id)
                ? material.GetInt(id)
                : defaultValue;

        /// <summary>
        /// Returns null when the property is absent, so a null result can mean either that there is
        /// no such property or that no texture is assigned.
        /// </summary>
        public static Texture GetTextureOrNull(Material material, int id) =>
            material.HasProperty(id)
                ? material.GetTexture(id)
                : null;

        public static Vector4 GetVector(Material material, int id, Vector4 defaultValue) =>
            material.HasProperty(id)
                ? material.GetVector(id)
                : defaultValue;

        /// <summary>
        /// The int adds 6 to the lit queue offset in RenderQueueUtil, and the keyword selects the
        /// shader variant. Both are set before the queue is recomputed.
        /// </summary>
        public static void ChangeHighlightsAndReflections(Material material, bool state)
        {
            material.SetInt(ShadersProperties.IdHighlightsAndReflections, state ? 1 : 0);
            ShaderKeywordsUtil.ChangeKeywordState(material, "_PRINONO_HIGHLIGHTS_AND_REFLECTIONS", state);
            UpdateRenderQueue(material);
        }

        /// <summary>
        /// The keyword is inverted: _RECEIVE_SHADOWS_OFF is enabled when state is false. Receiving
        /// shadows adds 3 to the lit queue offset.
        /// </summary>
        public static void ChangeReceiveShadows(Material material, bool state)
        {
            material.SetInt(ShadersProperties.IdReceiveShadows, state ? 1 : 0);
            ShaderKeywordsUtil.ChangeKeywordState(material, "_RECEIVE_SHADOWS_OFF", !state);
            UpdateRenderQueue(material);
        }

        /// <summary>
        /// Only the int property changes: no keyword is switched and the render queue is left as
        /// is.
        /// </summary>
        public static void ChangeUseSimpleDetail(Material material, bool state) =>
            material.SetInt(ShadersProperties.IdUseSimpleDetail, state ? 1 : 0);

        /// <summary>
        /// Stores the enum's integer value; no keyword or queue update follows.
        /// </summary>
        public static void ChangeExtendedDetail(Material material, ExtendedDetailKind kind) =>
            material.SetInt(ShadersProperties.IdExtendedDetail, (int)kind);

        /// <summary>
        /// Vertex color and texture use add 3 and 6 to the unlit queue offset, so this setter and
        /// ChangeUseTexture both end with a queue update.
        /// </summary>
        public static void ChangeUseVertexColor(Material material, bool state)
        {
            material.SetInt(ShadersProperties.IdUseVertexColor, state ? 1 : 0);
            ShaderKeywordsUtil.ChangeKeywordState(material, "_PRINONO_USE_VERTEX_COLOR", state);
            UpdateRenderQueue(material);
        }

        public static void ChangeUseTexture(Material material, bool state)
        {
            material.SetInt(ShadersProperties.IdUseTexture, state ? 1 : 0);
            ShaderKeywordsUtil.ChangeKeywordState(material, "_PRINONO_USE_TEXTURE", state);
            UpdateRenderQueue(material);
        }

        /// <summary>
        /// The shader kind decides which offset RenderQueueUtil adds (lit, unlit or none), so the
        /// queue is recomputed even though no keyword changes.
        /// </summary>
        public static void ChangeShaderKind(Material material, ShaderKind kind)
        {
            material.SetInt(ShadersProperties.IdShaderKind, (int)kind);
            UpdateRenderQueue(material);
        }

        /// <summary>
        /// Each of the four keywords is on only when kind equals its value, so at most one is
        /// enabled, and any other kind turns all four off.
        /// </summary>
        public static void ChangeRenderKind(Material material, RenderKind kind)
        {
            material.SetInt(ShadersProperties.IdRenderKind, (int)kind);
            ShaderKeywordsUtil.ChangeKeywordState(
                material, "_PRINONO_ALPHA_TEST_ZWRITE_ON", kind == RenderKind.AlphaTestZWriteOn
            );
            ShaderKeywordsUtil.ChangeKeywordState(
                material, "_PRINONO_ALPHA_TEST", kind == RenderKind.AlphaTest
            );
            ShaderKeywordsUtil.ChangeKeywordState(
                material, "_PRINONO_TRANSPARENT", kind == RenderKind.Transparent
            );
            ShaderKeywordsUtil.ChangeKeywordState(
                material, "_PRINONO_TRANSPARENT_BLUR", kind == RenderKind.TransparentBlur
            );

            // Blend, tag and queue are derived from kind and from the RenderKind property written
            // above, which is why the queue update stays last.
            UpdateBlendAndZWrite(material, kind);
            UpdateRenderTypeTag(material, kind);
            UpdateRenderQueue(material);
        }

        public static void ChangeMixForBlur(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdMixForBlur, value);

        public static void ChangeAlphaCutoff(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdCutoff, value);

        /// <summary>
        /// Only the flag is written; the SrcBlend and DstBlend values set by ChangeRenderKind stay
        /// as they were.
        /// </summary>
        public static void ChangeUseAdditiveBlending(Material material, bool state) =>
            material.SetInt(ShadersProperties.IdUseAdditiveBlending, state ? 1 : 0);

        public static void ChangeLinearDepthOffset(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdLinearDepthOffset, value);

        public static void ChangeMetallicScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdMetallicScale, value);

        public static void ChangeOcclusionStrength(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdOcclusionStrength, value);

        public static void ChangeSmoothnessScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdSmoothnessScale, value);

        public static void ChangeEmissionScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdEmissionScale, value);

        public static void ChangeVertexColorUsing(Material material, VertexColorUsingKind kind) =>
            material.SetInt(ShadersProperties.IdVertexColorUsing, (int)kind);

        public static void ChangeUvsNormalUniversal(Material material, UvsNormalUniversalKind kind) =>
            material.SetInt(ShadersProperties.IdUvsNormalUniversal, (int)kind);

        public static void ChangeMultiplyUniversalRb(Material material, MultiplyUniversalRbKind kind) =>
            material.SetInt(ShadersProperties.IdMultiplyUniversalRb, (int)kind);

        public static void ChangeMultiplyUniversalGa(Material material, MultiplyUniversalGaKind kind) =>
            material.SetInt(ShadersProperties.IdMultiplyUniversalGa, (int)kind);

        public static void ChangeBaseColoring(Material material, ColoringKind kind) =>
            material.SetInt(ShadersProperties.IdColoring, (int)kind);

        /// <summary>
        /// Extension method. Index selects the same slot in the color, HSV-min and HSV-max ID
        /// tables, so all three tables need an entry at that index.
        /// </summary>
        public static void ChangeBaseColor(this Material material, int index, Color color) =>
            ChangeColor(
                material,
                color,
                ShadersProperties.IdBaseColors[index],
                ShadersProperties.IdTargetHsvMin[index],
                ShadersProperties.IdTargetHsvMax[index]
            );

        /// <summary>
        /// Only assigns the texture; ChangeUseTexture controls the matching keyword and queue.
        /// </summary>
        public static void ChangeBaseTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdBaseMap, texture);

        /// <summary>
        /// Tiling and offset go through Unity's texture scale/offset for IdBaseMap rather than
        /// through a separate property.
        /// </summary>
        public static void ChangeBaseTextureScale(Material material, Vector2 value) =>
            material.SetTextureScale(ShadersProperties.IdBaseMap, value);

        public static void ChangeBaseTextureOffset(Material material, Vector2 value) =>
            material.SetTextureOffset(ShadersProperties.IdBaseMap, value);

        public static void ChangeNormalTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdBumpMap, texture);

        public static void ChangeUniversalTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdUniversalMap, texture);

        /// <summary>
        /// Details add 12 to the lit queue offset. ChangeUseSimpleDetail and ChangeExtendedDetail
        /// pick the detail mode without touching the keyword or the queue.
        /// </summary>
        public static void ChangeUseDetails(Material material, bool state)
        {
            material.SetInt(ShadersProperties.IdUseDetails, state ? 1 : 0);
            ShaderKeywordsUtil.ChangeKeywordState(material, "_PRINONO_USE_DETAILS", state);
            UpdateRenderQueue(material);
        }

        /// <summary>
        /// Int flag only; no keyword or queue change.
        /// </summary>
        public static void ChangeUseUv2ForDetails(Material material, bool state) =>
            material.SetInt(ShadersProperties.IdUseUv2ForDetails, state ? 1 : 0);

        public static void ChangeSimpleDetailFactors(Material material, Vector4 factors) =>
            material.SetVector(ShadersProperties.IdSimpleDetailFactors, factors);

        public static void ChangeSimpleDetailNormal(Material material, Vector4 normal) =>
            material.SetVector(ShadersProperties.IdSimpleDetailNormal, normal);

        public static void ChangeSimpleDetailMetallicScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdSimpleDetailMetallicScale, value);

        public static void ChangeSimpleDetailSmoothnessScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdSimpleDetailSmoothnessScale, value);

        public static void ChangeSimpleDetailEmissionScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdSimpleDetailEmissionScale, value);

        public static void ChangeSimpleDetailBlending(Material material, BlendingKind kind) =>
            material.SetInt(ShadersProperties.IdSimpleDetailBlending, (int)kind);

        public static void ChangeSimpleDetailColoring(Material material, ColoringKind kind) =>
            material.SetInt(ShadersProperties.IdSimpleDetailColoring, (int)kind);

        /// <summary>
        /// Same HSV re-centering as the base colors, applied to the simple-detail slot at index.
        /// </summary>
        public static void ChangeSimpleDetailColor(Material material, int index, Color color) =>
            ChangeColor(
                material,
                color,
                ShadersProperties.IdSimpleDetailColors[index],
                ShadersProperties.IdSimpleDetailTargetHsvMin[index],
                ShadersProperties.IdSimpleDetailTargetHsvMax[index]
            );

        public static void ChangeSimpleDetailTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdSimpleDetailMap, texture);

        public static void ChangeSimpleDetailTextureScale(Material material, Vector2 value) =>
            material.SetTextureScale(ShadersProperties.IdSimpleDetailMap, value);

        public static void ChangeSimpleDetailTextureOffset(Material material, Vector2 value) =>
            material.SetTextureOffset(ShadersProperties.IdSimpleDetailMap, value);

        public static void ChangeExtendedDetailFactors(Material material, Vector4 factors) =>
            material.SetVector(ShadersProperties.IdExtendedDetailFactors, factors);

        public static void ChangeExtendedDetailNormal(Material material, Vector4 normal) =>
            material.SetVector(ShadersProperties.IdExtendedDetailNormal, normal);

        public static void ChangeExtendedDetailMetallicScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailMetallicScale, value);

        public static void ChangeExtendedDetailOcclusionStrength(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailOcclusionStrength, value);

        public static void ChangeExtendedDetailSmoothnessScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailSmoothnessScale, value);

        public static void ChangeExtendedDetailEmissionScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailEmissionScale, value);

        public static void ChangeExtendedDetailAlbedoFactorScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailAlbedoFactorScale, value);

        public static void ChangeExtendedDetailBumpFactorScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailBumpFactorScale, value);

        public static void ChangeExtendedDetailUniversalFactorScale(Material material, float value) =>
            material.SetFloat(ShadersProperties.IdExtendedDetailUniversalFactorScale, value);

        public static void ChangeExtendedDetailBlending(Material material, BlendingKind kind) =>
            material.SetInt(ShadersProperties.IdExtendedDetailBlending, (int)kind);

        public static void ChangeExtendedDetailColoring(Material material, ColoringKind kind) =>
            material.SetInt(ShadersProperties.IdExtendedDetailColoring, (int)kind);

        /// <summary>
        /// Same HSV re-centering as the base colors, applied to the extended-detail slot at index.
        /// </summary>
        public static void ChangeExtendedDetailColor(Material material, int index, Color color) =>
            ChangeColor(
                material,
                color,
                ShadersProperties.IdExtendedDetailColors[index],
                ShadersProperties.IdExtendedDetailTargetHsvMin[index],
                ShadersProperties.IdExtendedDetailTargetHsvMax[index]
            );

        public static void ChangeExtendedDetailTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdExtendedDetailMap, texture);

        public static void ChangeExtendedDetailTextureScale(Material material, Vector2 value) =>
            material.SetTextureScale(ShadersProperties.IdExtendedDetailMap, value);

        public static void ChangeExtendedDetailTextureOffset(Material material, Vector2 value) =>
            material.SetTextureOffset(ShadersProperties.IdExtendedDetailMap, value);

        public static void ChangeExtendedDetailNormalTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdExtendedDetailBumpMap, texture);

        public static void ChangeExtendedDetailUniversalTexture(Material material, Texture texture) =>
            material.SetTexture(ShadersProperties.IdExtendedDetailUniversalMap, texture);

        // =================================HELPERS=================================

        private static void ChangeColor(
            Material material,
            Color color,
            int idColor,
            int idTargetMin,
            int idTargetMax
        )
        {
            // Keeps the width of the stored HSV target range and moves its center to the new
            // color. If a channel has max 0.6 and min 0.4, the half-width is 0.1, so a new value
            // of 0.3 gives max 0.4 and min 0.2 before MathUtil.RoundHalf is applied.
            var hsvMax = material.GetVector(idTargetMax);
            var hsvMin = material.GetVector(idTargetMin);
            var offset = (hsvMax - hsvMin) / 2f;
            var hsv = (Vector4)ColorUtil.RgbToHsv(color);
            var max = MathUtil.RoundHalf(hsv + offset);
            var min = MathUtil.RoundHalf(hsv - offset);

            material.SetVector(idTargetMax, max);
            material.SetVector(idTargetMin, min);
            material.SetColor(idColor, color);
        }

        /// <summary>
        /// Sets shader properties: <see cref="ShadersProperties.IdZWrite"/>,
        /// <see cref="ShadersProperties.IdSrcBlend"/>,
        /// <see cref="ShadersProperties.IdDstBlend"/>
        /// </summary>
        private static void UpdateBlendAndZWrite(Material material, RenderKind kind)
        {
            // Relies on RenderKind's declaration order. Kinds before AlphaTest write depth. Kinds
            // before Transparent use One/Zero, so the output replaces what is behind it.
            // Transparent and later kinds use One/OneMinusSrcAlpha.
            bool isZWrite = kind < RenderKind.AlphaTest;
            var dstBlend = kind < RenderKind.Transparent
                ? BlendMode.Zero
                : BlendMode.OneMinusSrcAlpha;

            material.SetInt(ShadersProperties.IdZWrite, isZWrite ? 1 : 0);
            material.SetInt(ShadersProperties.IdSrcBlend, (int)BlendMode.One);
            material.SetInt(ShadersProperties.IdDstBlend, (int)dstBlend);
        }

        /// <summary>
        /// Sets shader tags: <br/>
        /// Key: "RenderType", <br/>
        /// Possible Values: "Opaque", "Transparent"
        /// </summary>
        private static void UpdateRenderTypeTag(Material material, RenderKind kind)
        {
            // Same ordering rule as the blend: every kind before Transparent is tagged Opaque.
            var type = kind < RenderKind.Transparent ? "Opaque" : "Transparent";

            material.SetOverrideTag("RenderType", type);
        }

        /// <summary>
        /// Overwrites any queue set elsewhere, including one chosen in the Inspector.
        /// </summary>
        private static void UpdateRenderQueue(Material m) => m.renderQueue = RenderQueueUtil.GetQueue(m);
    }
}
