/*
 * Covers culling zone data: which kinds join the blocker and visibility passes, the order
 * Comparison gives the kinds, and how UpdateVertices derives a zone's world center and eight
 * corners from its transform, its extra angles and its bounds.
 */
using System.Collections.Generic;
using System.Linq;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.DataHolders;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests.RenderingLib
{
    public class CullingZoneTests : EngineTest
    {
        [Theory]
        [InlineData(CullingZoneKind.Blocker, true, false)]
        [InlineData(CullingZoneKind.BlockerCanBeBlocked, true, true)]
        [InlineData(CullingZoneKind.CanBeBlockedG0, false, true)]
        [InlineData(CullingZoneKind.CanBeBlockedA3, false, true)]
        public void ZoneKindDecidesBlockerAndVisibilityPasses(CullingZoneKind kind, bool blocker, bool visibility)
        {
            var zone = new CullingZoneData { _kind = kind };

            // BlockerCanBeBlocked is the only tested kind that belongs to both passes.
            Assert.Equal(blocker, CullingZoneData.FuncAllBlockers(zone));
            Assert.Equal(visibility, CullingZoneData.FuncAllVisibility(zone));
        }

        [Fact]
        public void ZonesSortBlockersBeforeVisibilityZones()
        {
            var kinds = new[] { CullingZoneKind.CanBeBlockedB1, CullingZoneKind.Blocker, CullingZoneKind.CanBeBlockedG0, CullingZoneKind.BlockerCanBeBlocked };
            var zones = kinds.Select(k => new CullingZoneData { _kind = k }).ToList();

            // List.Sort is not stable, so this expectation needs Comparison to rank all four kinds
            // apart.
            zones.Sort(CullingZoneData.Comparison);

            Assert.Equal(new[] { CullingZoneKind.Blocker, CullingZoneKind.BlockerCanBeBlocked, CullingZoneKind.CanBeBlockedG0, CullingZoneKind.CanBeBlockedB1 },
                zones.Select(z => z._kind));
        }

        [Fact]
        public void ZoneCornersTurnWithTransformAndAnglesWhileCenterTurnsWithTransformOnly()
        {
            var transform = NewObject("Zone").transform;
            transform.position = new Vector3(1, 0, 0);
            transform.rotation = Quaternion.Euler(0, 90, 0);
            var zone = new CullingZoneData
            {
                _transform = transform,
                _angles = new Vector3(90, 0, 0),
                _bounds = new Bounds(new Vector3(0, 0, 2), new Vector3(2, 2, 2))
            };
            // Corners are written from offset 8, so a 16-slot array leaves slot 0 to show that
            // nothing before the offset is touched.
            var vertices = new Vector4[16];

            CullingUtil.UpdateVertices(zone, vertices, 8);

            // Turning the bounds center (0, 0, 2) by 90 degrees about Y gives (2, 0, 0), and
            // adding the position (1, 0, 0) gives (3, 0, 0). Had the 90-degree X angle also been
            // applied, the center would land at (1, -2, 0).
            AssertNear(new Vector3(3, 0, 0), zone.Position);
            // Both checked corners sit one unit from (3, 0, 0) on every axis, with w left at 0.
            AssertNear(new Vector4(2, -1, -1, 0), vertices[8]);
            AssertNear(new Vector4(4, 1, 1, 0), vertices[14]);
            Assert.Equal(Vector4.zero, vertices[0]);
        }

        private static void AssertNear(Vector4 expected, Vector4 actual)
        {
            // A squared tolerance of 1e-8 allows a distance of 1e-4; Vector3 arguments widen to
            // Vector4 with w 0.
            Assert.True((expected - actual).sqrMagnitude < 1e-8f, $"expected {expected}, got {actual}");
        }
    }
}
