using System;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.CoreLib;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Components;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Configs;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Data;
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

        public NavigationTests()
        {
            NavigationModule.TrackPositionOnce(Vector3.one * 1e6f);
            NewObject("Modules").AddComponent<NavigationModule>();
        }

        private static RoomsData NewRooms(int startRoomId, Vector3Int numRooms, Vector3Int numAreas, Vector3 size,
            byte order = 255, float angleY = 0f, Vector3 position = default)
        {
            var go = NewObject("Rooms", null, false);
            go.transform.SetPositionAndRotation(position, Quaternion.Euler(0f, angleY, 0f));
            var data = go.AddComponent<RoomsHolder>()._data;
            data._transformRooms = go.transform;
            data._startRoomId = startRoomId;
            data._numRooms = numRooms;
            data._numAreas = numAreas;
            data._size = size;
            data._order = order;
            go.SetActive(true);
            return data;
        }

        // Turned 90 degrees at (100, 0, 0): local (x, y, z) lies at world (100 + z, y, -x). Two rooms of 3x1x2 areas, 5 x 10 each.
        private static RoomsData NewTurnedRooms() =>
            NewRooms(10, new Vector3Int(2, 1, 1), new Vector3Int(3, 1, 2), new Vector3(30f, 4f, 20f), 255, 90f, new Vector3(100f, 0f, 0f));

        private static void NewLocation(int id, int order, Vector3 center, float size, bool tracked = true)
        {
            var go = NewObject("Location", null, false);
            go.transform.position = center;
            var data = go.AddComponent<LocationHolder>()._data;
            data._locationId = id;
            data._order = order;
            data._isTracked = tracked;
            data._zone = new ZoneData { _transform = go.transform, _parts = new List<PartData> { new PartData { _size = Vector3.one * size } } };
            go.SetActive(true);
        }

        private Transform StartWalking(Vector3 position)
        {
            var character = NewObject("Character").transform;
            character.position = position;
            NavigationModule.StartTracking(character);
            EngineLoop.Frame();
            return character;
        }

        private void WalkTo(Transform character, float x, float z = 0f)
        {
            character.position = new Vector3(x, 0f, z);
            EngineLoop.Frame();
        }

        private void Record(string name) => _events.Add($"{name} {NavigationModule.RoomId}/{NavigationModule.AreaIndex}/{NavigationModule.TrackedLocationId}");

        [Theory]
        [InlineData(91f, 0f, 14f, 10, 1)]
        [InlineData(91f, 0f, 4f, 10, 3)]
        [InlineData(106f, 0f, -2f, 11, 4)]
        [InlineData(109.9f, 2.9f, -14.9f, 11, 6)]
        [InlineData(100f, 0f, -16f, -1, -1)]
        [InlineData(100f, -1.5f, 0f, -1, -1)]
        [InlineData(100f, 3.5f, 0f, -1, -1)]
        public void PositionGivesTheRoomAndArea_InTheBlocksTurnedFrame(float x, float y, float z, int room, int area)
        {
            var found = RoomsUtil.TryTrackPosition(new Vector3(x, y, z), NewTurnedRooms(), out var roomId, out var areaIndex);

            Assert.Equal(room >= 0, found);
            Assert.Equal((room, area), (roomId, areaIndex));
        }

        [Theory]
        [InlineData(true, new[] { 10, 11 })]
        [InlineData(false, new[] { 11 })]
        public void Walking_RaisesARoomOrAnAreaEvent_AndFillsTheListsToObserve(bool useNearbyRooms, int[] observed)
        {
            SharedModel.EventSettings.UseNearbyRooms = useNearbyRooms;
            NewRooms(10, new Vector3Int(2, 1, 1), new Vector3Int(2, 1, 1), new Vector3(20f, 4f, 10f));
            Action onRoom = () => Record("room"), onArea = () => Record("area");
            NavigationModule.OnRoomChanged += onRoom;
            NavigationModule.OnAreaChanged += onArea;
            try
            {
                var character = StartWalking(new Vector3(-7f, 0f, 0f));
                WalkTo(character, -7.5f, 0.5f);
                WalkTo(character, -2f);
                WalkTo(character, 3f);
                WalkTo(character, 50f);
            }
            finally
            {
                NavigationModule.OnRoomChanged -= onRoom;
                NavigationModule.OnAreaChanged -= onArea;
                SharedModel.EventSettings.UseNearbyRooms = true;
            }

            Assert.Equal(new[] { "room 10/1/0", "area 10/2/0", "room 11/1/0" }, _events);
            Assert.Equal(observed, NavigationModule.RoomsToObserve.Distinct().OrderBy(i => i));
            Assert.Equal(new[] { 1, 2 }, NavigationModule.NearbyAreas.Distinct().OrderBy(i => i));
        }

        [Fact]
        public void NearbyAreas_OfAMiddleArea_AreItsWholeNeighbourhood()
        {
            NewRooms(1, Vector3Int.one, new Vector3Int(3, 1, 3), new Vector3(30f, 4f, 30f));

            StartWalking(Vector3.zero);

            Assert.Equal(5, NavigationModule.AreaIndex);
            Assert.Equal(Enumerable.Range(1, 9), NavigationModule.NearbyAreas.Distinct().OrderBy(i => i));
        }

        [Fact]
        public void OverlappingBlocks_TheLowerOrderWins_AndDisablingItFallsBackToTheOther()
        {
            NewRooms(100, Vector3Int.one, Vector3Int.one, new Vector3(20f, 4f, 20f), 5);
            var front = NewRooms(200, Vector3Int.one, Vector3Int.one, new Vector3(20f, 4f, 20f), 1);

            StartWalking(Vector3.zero);
            Assert.Equal(200, NavigationModule.RoomId);

            front._transformRooms.gameObject.SetActive(false);
            EngineLoop.Frame();
            Assert.Equal(100, NavigationModule.RoomId);
        }

        [Fact]
        public void RandomPosition_LandsOnTheFloorOfTheRequestedArea()
        {
            var rooms = NewTurnedRooms();

            for (var i = 0; i < 20; i++)
            {
                var position = NavigationModule.GetRandomPosition(11, 4);
                Assert.Equal(0f, position.y, 4);
                Assert.True(RoomsUtil.TryTrackPosition(position, rooms, out var roomId, out var areaIndex));
                Assert.Equal((11, 4), (roomId, areaIndex));
            }
        }

        [Fact]
        public void TrackedLocation_IsTheFirstZoneByOrder_ZeroOutsideAll_AndGroupConditionsFollowIt()
        {
            NewLocation(3, 10, Vector3.zero, 10f);
            NewLocation(4, 1, new Vector3(3f, 0f, 0f), 4f);
            NewLocation(5, 0, Vector3.zero, 100f, false);
            var conditionObject = NewObject("Condition", null, false);
            var group = new LocationsGroup().Set("_ranges", new List<LocationRange> { new LocationRange { _start = 4, _end = 6 } });
            conditionObject.AddComponent<TrackedLocationsGroupCondition>().Set("_locationsGroup", group);
            var conditions = conditionObject.AddComponent<ConditionsContainer>();
            conditionObject.SetActive(true);
            var respected = new List<bool>();
            Action onLocation = () => Record("location");
            conditions.OnStateChanged += () => respected.Add(conditions.AreRespected);
            NavigationModule.OnTrackedLocationChanged += onLocation;
            try
            {
                var character = StartWalking(new Vector3(-4f, 0f, 0f));
                WalkTo(character, 3f);
                WalkTo(character, 20f);
            }
            finally
            {
                NavigationModule.OnTrackedLocationChanged -= onLocation;
            }

            Assert.Equal(new[] { "location -1/-1/3", "location -1/-1/4", "location -1/-1/0" }, _events);
            Assert.Equal(new[] { true, false }, respected);
        }

        [Theory]
        [InlineData(-25f, true)]
        [InlineData(-15f, false)]
        [InlineData(-5f, true)]
        [InlineData(15f, true)]
        [InlineData(25f, false)]
        public void RoomsGroupCondition_HoldsForListedRoomsAndRangesWithBothEnds(float x, bool expected)
        {
            NewRooms(10, new Vector3Int(6, 1, 1), Vector3Int.one, new Vector3(60f, 4f, 10f));
            var go = NewObject("Condition", null, false);
            var group = new RoomsGroup { _rooms = { 10 }, _roomRanges = { new RoomRange { _start = 12, _end = 14 } } };
            go.AddComponent<RoomsGroupCondition>().Set("_roomsGroup", group);
            var conditions = go.AddComponent<ConditionsContainer>();
            go.SetActive(true);

            StartWalking(new Vector3(x, 0f, 0f));

            Assert.Equal(expected, conditions.AreRespected);
        }

        [Theory]
        [InlineData(0f, 0f, 0.5f, 0.5f)]
        [InlineData(-50f, 25f, 0f, 1f)]
        [InlineData(80f, -40f, 1f, 0f)]
        public void MapPositions_AreNormalizedInTheMapBounds_AndClamped(float x, float z, float expectedX, float expectedY)
        {
            ConfigModule.UpdateConfig(new MapConfig { _mapBounds = new Bounds(Vector3.zero, new Vector3(100f, 10f, 50f)) });
            try
            {
                Assert.Equal(new Vector2(expectedX, expectedY), NavigationModule.GetNormalizedOnMap(new Vector3(x, 7f, z)));
                var overridden = new LocationData { _overrideOnMapPosition = true, _overridenPosition = new Vector2(0.2f, 0.9f) };
                Assert.Equal(new Vector2(0.2f, 0.9f), NavigationModule.GetNormalizedOnMap(overridden));
            }
            finally
            {
                ConfigModule.ResetContainer<MapConfig>();
            }
        }
    }
}
