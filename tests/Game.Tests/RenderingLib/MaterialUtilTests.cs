/*
 * Drives MaterialUtil's setters on a material with a test lit shader and checks what they leave on
 * it: the render queue built from shader kind, render kind, cull mode and feature switches; the
 * keyword and blend state of each render kind; the receive-shadows keyword; and the target HSV
 * range moved with the base color.
 */
using System.Linq;
using PrinoNo.RenderingLib.Runtime.Constants;
using PrinoNo.RenderingLib.Runtime.Models.Materials.Enumerations;
using PrinoNo.RenderingLib.Runtime.Models.Materials.Utils;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests.RenderingLib
{
    public class MaterialUtilTests : EngineTest
    {
        /// <summary>
        /// A new material for each test, since xUnit builds the class once per test.
        /// </summary>
        private readonly Material _material = new Material(Shader.Find("Test/Lit"));

        [Theory]
        [InlineData(ShaderKind.Lit, RenderKind.Opaque, CullMode.Back, true, false, true, false, false, 1565)]
        [InlineData(ShaderKind.Lit, RenderKind.Transparent, CullMode.Off, false, true, false, true, true, 3058)]
        [InlineData(ShaderKind.Unlit, RenderKind.AlphaTest, CullMode.Front, true, true, true, true, true, 2511)]
        [InlineData(ShaderKind.Unknown, RenderKind.TransparentBlur, CullMode.Off, true, true, true, true, true, 3500)]
        public void RenderQueueFollowsKindsAndOptions(ShaderKind shader, RenderKind render, CullMode cull,
            bool shadows, bool reflections, bool details, bool vertexColor, bool texture, int queue)
        {
            // Cull mode has no setter among the calls below, so it is written to the property
            // first and the queue computed afterwards sees it.
            _material.SetInt(ShadersProperties.IdCull, (int)cull);

            MaterialUtil.ChangeShaderKind(_material, shader);
            MaterialUtil.ChangeRenderKind(_material, render);
            MaterialUtil.ChangeReceiveShadows(_material, shadows);
            MaterialUtil.ChangeHighlightsAndReflections(_material, reflections);
            MaterialUtil.ChangeUseDetails(_material, details);
            MaterialUtil.ChangeUseVertexColor(_material, vertexColor);
            MaterialUtil.ChangeUseTexture(_material, texture);

            // The queue stored on the material must match the one RenderQueueUtil computes from
            // the material's state.
            Assert.Equal(queue, _material.renderQueue);
            Assert.Equal(queue, RenderQueueUtil.GetQueue(_material));
        }

        [Theory]
        [InlineData(RenderKind.Opaque, null, 1, BlendMode.Zero)]
        [InlineData(RenderKind.AlphaTestZWriteOn, "_PRINONO_ALPHA_TEST_ZWRITE_ON", 1, BlendMode.Zero)]
        [InlineData(RenderKind.AlphaTest, "_PRINONO_ALPHA_TEST", 0, BlendMode.Zero)]
        [InlineData(RenderKind.Transparent, "_PRINONO_TRANSPARENT", 0, BlendMode.OneMinusSrcAlpha)]
        public void RenderKindKeepsOneKeywordAndItsBlending(RenderKind kind, string keyword, int zWrite, BlendMode dstBlend)
        {
            // Starting from TransparentBlur forces each switch to clear that kind's keyword and
            // blending.
            MaterialUtil.ChangeRenderKind(_material, RenderKind.TransparentBlur);

            MaterialUtil.ChangeRenderKind(_material, kind);

            // Only the new kind's keyword remains, and none for Opaque. Depth writing stays on for
            // Opaque and AlphaTestZWriteOn, source blend is always One, and only Transparent uses
            // OneMinusSrcAlpha.
            Assert.Equal(keyword == null ? new string[0] : new[] { keyword }, _material.shaderKeywords);
            Assert.Equal(zWrite, _material.GetInt(ShadersProperties.IdZWrite));
            Assert.Equal((int)BlendMode.One, _material.GetInt(ShadersProperties.IdSrcBlend));
            Assert.Equal((int)dstBlend, _material.GetInt(ShadersProperties.IdDstBlend));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReceivingShadowsTurnsTheOffKeywordTheOtherWay(bool receive)
        {
            MaterialUtil.ChangeReceiveShadows(_material, receive);

            // The keyword is a negative switch, present only when shadows are off, while the
            // integer property holds the positive 1 or 0.
            Assert.Equal(!receive, _material.shaderKeywords.Contains("_RECEIVE_SHADOWS_OFF"));
            Assert.Equal(receive ? 1 : 0, _material.GetInt(ShadersProperties.IdReceiveShadows));
        }

        [Fact]
        public void BaseColorRecentersTheTargetHsvRangeOnTheNewColor()
        {
            // The old range is 0.2 wide on each channel.
            _material.SetVector(ShadersProperties.IdTargetHsvMin[1], new Vector4(0.2f, 0.2f, 0.2f, 0f));
            _material.SetVector(ShadersProperties.IdTargetHsvMax[1], new Vector4(0.4f, 0.4f, 0.4f, 0f));
            var green = new Color(0.25f, 0.5f, 0.25f, 1f);

            // Green (0.25, 0.5, 0.25) has hue 1/3, saturation 0.5 and value 0.5. The range keeps
            // its 0.2 width and is recentered there, giving min (0.233, 0.4, 0.4) and max (0.433,
            // 0.6, 0.6).
            MaterialUtil.ChangeBaseColor(_material, 1, green);

            Assert.Equal(green, MaterialUtil.GetBaseColor(_material, 1));
            AssertNear(new Vector4(0.233f, 0.4f, 0.4f, 0f), _material.GetVector(ShadersProperties.IdTargetHsvMin[1]));
            AssertNear(new Vector4(0.433f, 0.6f, 0.6f, 0f), _material.GetVector(ShadersProperties.IdTargetHsvMax[1]));
        }

        private static void AssertNear(Vector4 expected, Vector4 actual)
        {
            // A squared tolerance of 1e-6 allows about 0.001 of error, enough for the rounded
            // 0.233 and 0.433.
            Assert.True((expected - actual).sqrMagnitude < 1e-6f, $"expected {expected}, got {actual}");
        }
    }
}
