/*
 * Tests DistanceLodGroup with one distance threshold, a body subgroup whose near and far renderers
 * form its two bands, and a head subgroup with no renderers. xUnit builds the class again for each
 * test, so every test starts with the group's object inactive and decides when activation and the
 * first frame happen. The tests cover overrides by id and forcing rendering off before and after
 * the first frame.
 */
using System.Collections.Generic;
using PrinoNo.RenderingLib.Runtime.Modules.Lod.Components;
using PrinoNo.RenderingLib.Runtime.Modules.Lod.Model.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests.RenderingLib
{
    public class DistanceLodGroupTests : EngineTest
    {
        private readonly MeshRenderer _near;
        private readonly MeshRenderer _far;
        private readonly DistanceLodGroup _group;

        public DistanceLodGroupTests()
        {
            var camera = NewObject("Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var owner = NewObject("Lod", active: false);
            _near = NewObject("Near", owner.transform).AddComponent<MeshRenderer>();
            _far = NewObject("Far", owner.transform).AddComponent<MeshRenderer>();
            _group = owner.AddComponent<DistanceLodGroup>();
            // The override for "missing" names no subgroup and must change nothing.
            _group.SetData(new DistanceLodData
            {
                _distances = new[] { 10f },
                _subgroups = new List<DistanceLodData.Subgroup>
                {
                    Subgroup("body", new Vector3(0, 1, 0), 2f, _near, _far),
                    Subgroup("head", new Vector3(0, 2, 0), 0.5f)
                },
                _positionRadiusOverrides = new List<DistanceLodData.PositionRadiusOverride>
                {
                    new DistanceLodData.PositionRadiusOverride { _id = "body", _offset = new Vector3(1, 0, 0), _radiusScale = 3f },
                    new DistanceLodData.PositionRadiusOverride { _id = "missing", _offset = Vector3.one, _radiusScale = 9f }
                }
            });
        }

        /// <summary>
        /// Builds one Renderers entry per band, each holding only that renderer, so a band's index
        /// is its place in the argument list.
        /// </summary>
        private static DistanceLodData.Subgroup Subgroup(string id, Vector3 position, float radius, params Renderer[] bands)
        {
            var subgroup = new DistanceLodData.Subgroup { _id = id, _localPosition = position, _radius = radius };
            subgroup._indexedRenderers = new DistanceLodData.Renderers[bands.Length];
            for (var i = 0; i < bands.Length; i++)
                subgroup._indexedRenderers[i] = new DistanceLodData.Renderers { _renderers = new List<Renderer> { bands[i] } };
            return subgroup;
        }

        [Fact]
        public void OverridesMoveAndScaleOnlyTheNamedSubgroupOnStart()
        {
            _group.gameObject.SetActive(true);
            EngineLoop.Frame();

            var subgroups = _group.GetData()._subgroups;
            // Body moves from (0, 1, 0) by the offset (1, 0, 0), and its radius 2 is scaled by 3
            // to 6.
            Assert.Equal(new Vector3(1, 1, 0), subgroups[0]._localPosition);
            Assert.Equal(6f, subgroups[0]._radius);
            Assert.Equal(new Vector3(0, 2, 0), subgroups[1]._localPosition);
            Assert.Equal(0.5f, subgroups[1]._radius);
        }

        [Fact]
        public void ForcingRenderingOffHidesAllBandsAndReleasingShowsTheActiveOne()
        {
            // Before activation the call leaves the renderers untouched.
            _group.ChangeForceRenderingOff(true);
            Assert.False(_near.forceRenderingOff);

            _group.gameObject.SetActive(true);
            EngineLoop.Frame();
            _group.ChangeForceRenderingOff(true);
            Assert.True(_near.forceRenderingOff);
            Assert.True(_far.forceRenderingOff);

            // Releasing shows only the band currently chosen, here the near one, and keeps the far
            // band hidden.
            _group.ChangeForceRenderingOff(false);
            Assert.False(_near.forceRenderingOff);
            Assert.True(_far.forceRenderingOff);
        }

        [Fact]
        public void ForcingRenderingOffBeforeTheFirstFrameHidesAllBands()
        {
            _group.gameObject.SetActive(true);
            // Even with no frame after activation, forcing rendering off hides both bands.
            _group.ChangeForceRenderingOff(true);

            Assert.True(_near.forceRenderingOff);
            Assert.True(_far.forceRenderingOff);
        }
    }
}
