/*
 * Drives the static NavigationModule through engine frames, using room blocks and locations built
 * in code. The tests check the room, area and tracked location it reports and the events it
 * raises. The helpers build each object inactive, fill in its data and activate it last. Walk
 * moves a tracked Transform along x, one frame per step. Record logs room, area and location at
 * the moment an event fires. Handlers and the shared nearby-rooms setting are removed or restored
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Utils;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class NavigationTests : EngineTest
    {
        private readonly List<string> _events = new List<string>();
        private readonly Transform _character;

        public NavigationTests()
        {
            NavigationModule.TrackPositionOnce(Vector3.one * 1e6f);
            NewObject("Modules").AddComponent<NavigationModule>();
            _character = NewObject("Character").transform;
        }

        private static RoomsData NewRooms(int startRoomId, int roomsX, Vector3Int numAreas, Vector3 size, byte order = 255, float angleY = 0f, float x = 0f)
        {
            // The object stays inactive until every field is set, so whatever the holder does on
            // activation sees the finished data.
            var go = NewObject("Rooms", null, false);
            go.transform.SetPositionAndRotation(new Vector3(x, 0f, 0f), Quaternion.Euler(0f, angleY, 0f));
            var data = go.AddComponent<RoomsHolder>()._data;
            data._transformRooms = go.transform;
            data._startRoomId = startRoomId;
            data._numRooms = new Vector3Int(roomsX, 1, 1);
            data._numAreas = numAreas;
            data._size = size;
            data._order = order;
            go.SetActive(true);
            return data;
        }

        // Turned 90 degrees at (100, 0, 0): local (x, y, z) lies at world (100 + z, y, -x). Two rooms of 3x1x2 areas, 5 x 10 each.
        private static RoomsData NewTurnedRooms() => NewRooms(10, 2, new Vector3Int(3, 1, 2), new Vector3(30f, 4f, 20f), 255, 90f, 100f);

        private static void NewLocation(int id, int order, float x, float size, bool tracked = true)
        {
            var go = NewObject("Location", null, false);
            go.transform.position = new Vector3(x, 0f, 0f);
            var data = go.AddComponent<LocationHolder>()._data;
            (data._locationId, data._order, data._isTracked) = (id, order, tracked);
            // The zone is a single box centred on x, so it spans x - size/2 to x + size/2.
            data._zone = new ZoneData { _transform = go.transform, _parts = new List<PartData> { new PartData { _size = Vector3.one * size } } };
            go.SetActive(true);
        }

        private void Walk(params float[] xs)
        {
            // Each step places the character and runs exactly one frame, so the module sees every
            // position.
            NavigationModule.StartTracking(_character);
            foreach (var x in xs)
            {
                _character.position = new Vector3(x, 0f, 0f);
                EngineLoop.Frame();
            }
        }

        private void Record(string name) => _events.Add($"{name} {NavigationModule.RoomId}/{NavigationModule.AreaIndex}/{NavigationModule.TrackedLocationId}");

        [Theory]
        [InlineData(91f, 0f, 14f, 10, 1)]
        [InlineData(106f, 0f, -2f, 11, 4)]
        [InlineData(109.9f, 2.9f, -14.9f, 11, 6)]
        [InlineData(100f, 0f, -16f, -1, -1)]
        [InlineData(100f, -1.5f, 0f, -1, -1)]
        public void Position_GivesRoomAndArea_InTurnedFrame(float x, float y, float z, int room, int area)
        {
            // World maps to local as x = -worldZ and z = worldX - 100. For (106, 0, -2) the local
            // point is (2, 0, 6), which lies in room 11 (local x 0 to 15). Inside that room, x 2
            // falls in column 0 and z 6 + 10 = 16 falls in row 1, giving area 0 + 3 * 1 + 1 = 4.
            // The two misses return -1 for both outputs.
            var found = RoomsUtil.TryTrackPosition(new Vector3(x, y, z), NewTurnedRooms(), out var roomId, out var areaIndex);

            Assert.Equal(room >= 0, found);
            Assert.Equal((room, area), (roomId, areaIndex));
        }

        [Theory]
        [InlineData(true, new[] { 10, 11 })]
        [InlineData(false, new[] { 11 })]
        public void Walking_RaisesRoomOrAreaEvent_AndFillsObservedLists(bool useNearbyRooms, int[] observed)
        {
            SharedModel.EventSettings.UseNearbyRooms = useNearbyRooms;
            NewRooms(10, 2, new Vector3Int(2, 1, 1), new Vector3(20f, 4f, 10f));
            Action onRoom = () => Record("room"), onArea = () => Record("area");
            NavigationModule.OnRoomChanged += onRoom;
            NavigationModule.OnAreaChanged += onArea;
            try
            {
                // Rooms 10 and 11 span x -10 to 0 and 0 to 10, each with two areas 5 wide. At -7
                // the character enters room 10 area 1 and only the room event fires. At -7.5
                // nothing fires. At -2 it reaches area 2. At 3 it enters room 11, and again only
                // the room event fires. At 50 it leaves every room with no event.
                Walk(-7f, -7.5f, -2f, 3f, 50f);
            }
            finally
            {
                NavigationModule.OnRoomChanged -= onRoom;
                NavigationModule.OnAreaChanged -= onArea;
                // The setting is shared, so it is set back to true for later tests.
                SharedModel.EventSettings.UseNearbyRooms = true;
            }

            Assert.Equal(new[] { "room 10/1/0", "area 10/2/0", "room 11/1/0" }, _events);
            // With UseNearbyRooms, the neighbouring room 10 is observed along with room 11.
            Assert.Equal(observed, NavigationModule.RoomsToObserve.Distinct().OrderBy(i => i));
            Assert.Equal(new[] { 1, 2 }, NavigationModule.NearbyAreas.Distinct().OrderBy(i => i));
        }

        [Fact]
        public void OverlappingBlocks_LowerOrderWins_UntilDisabled()
        {
            // Both blocks cover the origin, and the block with order 1 wins over order 5. Turning
            // off its object and running one frame hands the position back to block 100.
            NewRooms(100, 1, Vector3Int.one, new Vector3(20f, 4f, 20f), 5);
            var front = NewRooms(200, 1, Vector3Int.one, new Vector3(20f, 4f, 20f), 1);

            Walk(0f);
            Assert.Equal(200, NavigationModule.RoomId);

            front._transformRooms.gameObject.SetActive(false);
            EngineLoop.Frame();
            Assert.Equal(100, NavigationModule.RoomId);
        }

        [Fact]
        public void RandomPosition_IsOnTheFloorOfTheArea()
        {
            var rooms = NewTurnedRooms();

            // The position is random, so it is drawn 20 times. Each draw must lie on y = 0 and
            // track back to room 11, area 4.
            for (var i = 0; i < 20; i++)
            {
                var position = NavigationModule.GetRandomPosition(11, 4);
                Assert.Equal(0f, position.y, 4);
                Assert.True(RoomsUtil.TryTrackPosition(position, rooms, out var roomId, out var areaIndex));
                Assert.Equal((11, 4), (roomId, areaIndex));
            }
        }

        [Fact]
        public void TrackedLocation_FirstZoneByOrder_ZeroOutside()
        {
            // Location 3 spans -5 to 5 with order 10, location 4 spans 1 to 5 with order 1, and
            // untracked location 5 is never picked. At -4 the result is 3. At 3 order 1 beats 10,
            // giving 4. At 20 nothing matches, giving 0. No rooms exist, so room and area read -1.
            NewLocation(3, 10, 0f, 10f);
            NewLocation(4, 1, 3f, 4f);
            NewLocation(5, 0, 0f, 100f, false);
            Action onLocation = () => Record("location");
            NavigationModule.OnTrackedLocationChanged += onLocation;
            try
            {
                Walk(-4f, 3f, 20f);
            }
            finally
            {
                NavigationModule.OnTrackedLocationChanged -= onLocation;
            }

            Assert.Equal(new[] { "location -1/-1/3", "location -1/-1/4", "location -1/-1/0" }, _events);
        }
    }
}
