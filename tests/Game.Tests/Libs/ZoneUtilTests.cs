/*
 * Checks ZoneUtil against one zone built from a box and a sphere under a turned transform. It
 * covers point containment in either part, a cached placement that changes only after
 * MarkAsNeedUpdateValues, positions given relative to the box around all parts, and random poses
 * that stay inside the parts.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Enumerations;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests.Libs
{
    public class ZoneUtilTests : EngineTest
    {
        // Turned 90 degrees about Y at (10, 0, 0): local (x, y, z) lies at world (10 + z, y, -x).
        // A 4x2x2 box at the middle and a unit-radius sphere at local z = 3.
        private static ZoneData NewZone()
        {
            var transform = NewObject("zone").transform;
            transform.position = new Vector3(10f, 0f, 0f);
            transform.rotation = Quaternion.Euler(0f, 90f, 0f);

            return new ZoneData
            {
                _transform = transform,
                _parts = new List<PartData>
                {
                    new PartData { _shape = ZoneShape.Box, _size = new Vector3(4f, 2f, 2f) },
                    new PartData { _shape = ZoneShape.Sphere, _center = new Vector3(0f, 0f, 3f), _size = new Vector3(2f, 2f, 2f) },
                },
            };
        }

        /// <summary>
        /// The inverse mapping gives local (-z, y, x - 10). (13.8, 0, -0.8) becomes local (0.8, 0,
        /// 3.8), which is 1.13 from the sphere's center: outside the sphere though inside its
        /// bounding cube. (11.9, 0, 0) is local z 1.9, past the box's half-depth of 1 and 1.1 from
        /// the sphere.
        /// </summary>
        [Theory]
        [InlineData(10f, 0f, -1.9f, true)]
        [InlineData(10f, 0.9f, 1.9f, true)]
        [InlineData(11.9f, 0f, 0f, false)]
        [InlineData(10f, 0f, 2.1f, false)]
        [InlineData(13f, 0.9f, 0f, true)]
        [InlineData(13.9f, 0f, 0f, true)]
        [InlineData(13.8f, 0f, -0.8f, false)]
        [InlineData(3f, 0f, 0f, false)]
        public void IsInZone_AnyPartHoldsThePoint_InTheZonesTurnedFrame(float x, float y, float z, bool expected)
        {
            Assert.Equal(expected, ZoneUtil.IsInZone(NewZone(), new Vector3(x, y, z)));
        }

        [Fact]
        public void MovedZone_IsSeenOnlyAfterMarkingItForUpdate()
        {
            var zone = NewZone();
            Assert.True(ZoneUtil.IsInZone(zone, new Vector3(10f, 0f, 0f)));

            zone._transform.position = new Vector3(50f, 0f, 0f);
            // Moving only the transform leaves the old placement in use, so the old point still
            // counts as inside.
            Assert.True(ZoneUtil.IsInZone(zone, new Vector3(10f, 0f, 0f)));

            ZoneUtil.MarkAsNeedUpdateValues(zone);
            Assert.False(ZoneUtil.IsInZone(zone, new Vector3(10f, 0f, 0f)));
            Assert.True(ZoneUtil.IsInZone(zone, new Vector3(50f, 0f, 0f)));
        }

        /// <summary>
        /// Together the parts span local x -2..2, y -1..1 and z -1..4: a box centered at (0, 0,
        /// 1.5) of size (4, 2, 5). So (0.5, -0.5, 0) scales to local (2, -1, 1.5), which is world
        /// (11.5, -1, -2).
        /// </summary>
        [Theory]
        [InlineData(0f, 0f, 0f, 11.5f, 0f, 0f)]
        [InlineData(0f, 0f, 0.5f, 14f, 0f, 0f)]
        [InlineData(0.5f, -0.5f, 0f, 11.5f, -1f, -2f)]
        public void GetPosition_IsRelativeToTheBoxAroundAllParts(float nx, float ny, float nz, float x, float y, float z)
        {
            var position = ZoneUtil.GetPosition(NewZone(), new Vector3(nx, ny, nz));

            Assert.True(Vector3.Distance(new Vector3(x, y, z), position) < 1e-4f, position.ToString());
        }

        [Fact]
        public void RandomPoses_LandInsideBothParts_OnTheirMiddlePlane_TurnedAsTheZone()
        {
            var zone = NewZone();
            Random.InitState(7);
            int inSphere = 0;

            for (int i = 0; i < 200; i++)
            {
                var pose = ZoneUtil.GetRandomPose(zone);

                Assert.True(ZoneUtil.IsInZone(zone, pose.position), pose.position.ToString());
                // Both parts are centered at local y 0 and the zone turns only about Y, so every
                // sampled point keeps world y 0.
                Assert.Equal(0f, pose.position.y, 4);
                // A dot above 0.9999 needs the same rotation with the same sign; the negated
                // quaternion would give about -1.
                Assert.True(Quaternion.Dot(zone.Rotation, pose.rotation) > 0.9999f);
                // World x above 12 is local z above 2, which only the sphere reaches. The 50..150
                // range out of 200 shows both parts get picked.
                inSphere += pose.position.x > 12f ? 1 : 0;
            }

            Assert.InRange(inSphere, 50, 150);
        }
    }
}
