/*
 * Tests the UI library's procedural graphics and effects by building their meshes directly: vertex
 * and index counts for circles and rounded rectangles, skew, gradient tints and palette
 * recolouring. Populate invokes Graphic's protected OnPopulateMesh and returns the VertexHelper,
 * so tests can read counts and single vertices. A fresh UIConfig is registered for each test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Tests.CoreLib;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.UILib.Runtime.Components.Effects;
using PrinoNo.UILib.Runtime.Components.Graphics;
using PrinoNo.UILib.Runtime.Components.Items;
using PrinoNo.UILib.Runtime.Model.Configs;
using PrinoNo.UILib.Runtime.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.UILib
{
    public class GraphicsTests : EngineTest
    {
        /// <summary>
        /// OnPopulateMesh is protected on Graphic, so it is looked up once through reflection and
        /// invoked on each graphic.
        /// </summary>
        private static readonly MethodInfo OnPopulateMesh =
            typeof(Graphic).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly Color Start = new Color(1f, 0f, 0f, 1f);
        private static readonly Color End = new Color(0f, 0f, 1f, 1f);

        private readonly UIConfig _config = new UIConfig();

        public GraphicsTests() => ConfigModule.UpdateConfig(_config);

        private static VertexHelper Populate(Graphic graphic)
        {
            var vh = new VertexHelper();
            OnPopulateMesh.Invoke(graphic, new object[] { vh });
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            return vh;
        }

        private static Graphic NewGraphic(Type type) => (Graphic)NewObject(type.Name).AddComponent(type);

        [Theory]
        [InlineData(typeof(CircleRingGraphic), 360f, 72)]
        [InlineData(typeof(CircleRingGraphic), 90f, 74)]
        [InlineData(typeof(CircleDiskGraphic), 360f, 37)]
        [InlineData(typeof(CircleDiskGraphic), 90f, 38)]
        public void Circle_ClosedShapeReusesItsFirstRimVertex(Type type, float fill, int vertices)
        {
            var graphic = (BaseCircleGraphic)NewGraphic(type);
            graphic.AngleFill = fill;

            var vh = Populate(graphic);

            // Both shapes use 36 segments at any fill. A full disk is the center plus 36 rim
            // vertices, 37, because the last segment reuses the first rim vertex; a 90-degree fill
            // leaves the rim open and adds one, 38. A ring has inner and outer rims, giving 72 and
            // 74. Indices stay at 36 triangles for the disk and 72 for the ring.
            Assert.Equal(vertices, vh.currentVertCount);
            Assert.Equal(type == typeof(CircleRingGraphic) ? 72 * 3 : 36 * 3, vh.currentIndexCount);
        }

        [Theory]
        [InlineData(typeof(RectangleSolidGraphic), 16f, 45, 48)]
        [InlineData(typeof(RectangleSolidGraphic), 0f, 5, 4)]
        [InlineData(typeof(RectangleFrameGraphic), 16f, 80, 80)]
        [InlineData(typeof(RectangleFrameGraphic), 0f, 8, 8)]
        public void Rectangle_RoundedCornersAddArcs_SquareCornersASingleVertex(Type type, float radius, int vertices, int triangles)
        {
            var graphic = NewGraphic(type);
            // Every corner gets the same radius through its private field.
            foreach (var corner in new[] { "BottomLeft", "BottomRight", "TopLeft", "TopRight" })
                graphic.Set("_radius" + corner, radius);

            var vh = Populate(graphic);

            // A radius of 16 turns each corner into an arc: 45 vertices and 48 triangles for the
            // solid shape, 80 of each for the frame. Radius 0 gives 5 vertices and 4 triangles,
            // and 8 and 8.
            Assert.Equal(vertices, vh.currentVertCount);
            Assert.Equal(triangles * 3, vh.currentIndexCount);
        }

        [Fact]
        public void Skew_ShiftsVerticesAlongXByTheirHeight()
        {
            // The multiplier lives in the registered config, which the finally block resets even
            // if building the mesh throws.
            _config._skewMultiplier = 2f;
            var graphic = NewGraphic(typeof(RectangleSolidGraphic));
            foreach (var corner in new[] { "BottomLeft", "BottomRight", "TopLeft", "TopRight" })
                graphic.Set("_radius" + corner, 0f);
            graphic.Set("_skew", 0.25f);

            var vertex = new UIVertex();
            try
            {
                // Vertex 2 has uv (0, 1), the top-left corner, which the skew moves along x to
                // -25.
                Populate(graphic).PopulateUIVertex(ref vertex, 2);
            }
            finally
            {
                ConfigModule.ResetContainer<UIConfig>();
            }

            Assert.Equal(new Vector3(-25f, 50f, 0f), vertex.position);
            Assert.Equal(new Vector4(0f, 1f, 0f, 0f), vertex.uv0);
        }

        [Theory]
        [InlineData(typeof(HorizontalGradientEffect), false)]
        [InlineData(typeof(VerticalGradientEffect), true)]
        [InlineData(typeof(RadialGradientEffect), true)]
        public void GradientEffect_TintsVerticesByTheirPlaceInTheRect(Type type, bool topLeftIsEnd)
        {
            var image = NewObject("Image").AddComponent<Image>();
            var effect = (BaseGradientEffect)image.gameObject.AddComponent(type);
            var gradient = new Gradient { colorKeys = new[] { new GradientColorKey(Start, 0f), new GradientColorKey(End, 1f) } };
            effect.Set("_gradient", gradient);
            var vh = Populate(image);

            // ModifyMesh recolours the Image's quad in place. Vertex 1 is its top-left corner: the
            // horizontal gradient gives it the start colour at the left edge, while the vertical
            // and radial gradients give it the end colour.
            effect.ModifyMesh(vh);

            var vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, 1);
            Assert.Equal((Color32)(topLeftIsEnd ? End : Start), vertex.color);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GradientEffect_RecoloursGradientKeysThroughThePaletteWhenAllowed(bool usePalette)
        {
            var key = new Color(0.2f, 0.4f, 0.6f, 1f);
            var replacement = new Color(0.6f, 0.4f, 0.2f, 1f);
            PaletteModel.RegisterColor(key, replacement);
            var image = NewObject("Image").AddComponent<Image>();
            var effect = image.gameObject.AddComponent<HorizontalGradientEffect>()
                .Set("_gradient", new Gradient { colorKeys = new[] { new GradientColorKey(key, 0f) } })
                .Set("_usePaletteOverride", usePalette);
            var vh = Populate(image);

            effect.ModifyMesh(vh);

            var vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, 0);
            // With the override off, the gradient's key colour is used unchanged even though the
            // palette holds a replacement for it.
            Assert.Equal((Color32)(usePalette ? replacement : key), vertex.color);
        }

        [Fact]
        public void PaletteActivator_RecoloursGraphicsUnderItsRootUntilDisabled()
        {
            var key = new Color(0.1f, 0.3f, 0.5f, 1f);
            var replacement = new Color(0.5f, 0.3f, 0.1f, 1f);
            PaletteModel.RegisterColor(key, replacement);
            var root = NewObject("Root", null, false);
            var image = NewObject("Image", root.transform, false).AddComponent<Image>();
            image.color = key;
            var activator = root.AddComponent<PaletteActivator>();

            // Activating the root recolours the child image from the key colour to its
            // replacement, and disabling the activator restores the key.
            root.SetActive(true);
            Assert.Equal(replacement, image.color);

            activator.enabled = false;
            Assert.Equal(key, image.color);
        }
    }
}
