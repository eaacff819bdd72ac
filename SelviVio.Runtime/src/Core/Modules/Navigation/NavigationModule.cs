/*
 * Tracks which room, area and tracked location a character is in, and bakes a map texture of the
 * level. Rooms volumes and locations register into static lists. The tracker runs once the
 * character is at least one unit from where a change was last recorded. TrackPosition then sorts
 * pending lists, takes the first volume containing the position and updates AreaIndex, RoomId,
 * NearbyAreas and RoomsToObserve. It also checks tracked location zones and raises an event for
 * each kind of change. Registration resets the last position so the next frame re-tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Configs;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Utils;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Model;
using PrinoNo.RenderingLib.Runtime.Modules.Culling;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Navigation
{
    public class NavigationModule : BaseMonoModule<NavigationModule>
    {
        /// <summary>
        /// Starting with empty delegates lets the dispatchers invoke these events directly when
        /// nothing is subscribed.
        /// </summary>
        public static event Action OnAreaChanged = () => { };
        public static event Action OnRoomChanged = () => { };
        public static event Action OnTrackedLocationChanged = () => { };

        /// <summary>
        /// Refilled in place whenever the area or room changes; RoomsToObserve is refilled only
        /// when the room changes.
        /// </summary>
        public static List<int> NearbyAreas { get; } = new List<int>();
        public static List<int> RoomsToObserve { get; } = new List<int>();
        public static Transform TransformCharacter { get; private set; }
        public static int AreaIndex { get; private set; }
        public static int RoomId { get; private set; }
        /// <summary>
        /// Id of the first tracked location whose zone holds the last tracked position, or 0 when
        /// none does.
        /// </summary>
        public static int TrackedLocationId { get; private set; }

        /// <summary>
        /// Squared distance, so tracking repeats once the character is at least one unit from the
        /// last recorded position.
        /// </summary>
        private const float MinDeltaSqrMagnitude = 1f;

        /// <summary>
        /// Sentinel far above any position, so the next distance check passes and forces a
        /// re-track.
        /// </summary>
        private static readonly Vector3 DummyPosition = Vector3.up * float.MaxValue;
        private static readonly List<RoomsData> Rooms = new List<RoomsData>();
        private static readonly List<LocationData> Locations = new List<LocationData>();
        private static readonly List<LocationData> TrackedLocations = new List<LocationData>();
        /// <summary>
        /// Locations grouped by id; a list is created on first lookup and may hold several entries
        /// for one id.
        /// </summary>
        private static readonly Dictionary<int, List<LocationData>> LocationsById = new Dictionary<int, List<LocationData>>();
        /// <summary>
        /// Maps each room id a volume spans to that volume, so GetRooms can find the volume from a
        /// room id.
        /// </summary>
        private static readonly Dictionary<int, RoomsData> RoomsByRoomId = new Dictionary<int, RoomsData>();
        private static Texture2D _mapTexture;
        private static bool _needSortRooms;
        private static bool _needSortTrackedLocations;
        private static RoomsData _lastRooms;
        /// <summary>
        /// Updated only when a room, area or tracked location change is found, not on every track.
        /// </summary>
        private static Vector3 _lastTrackedPosition = DummyPosition;

        private static MapConfig MapConfig => ConfigModule.GetConfig<MapConfig>();
        private static EventSettingsData EventSettings => SharedModel.EventSettings;

        public static void RegisterLocation(LocationData data)
        {
            Locations.Add(data);
            GetLocations(data._locationId).Add(data);

            if (data._isTracked)
            {
                TrackedLocations.Add(data);
                _needSortTrackedLocations = true;
                _lastTrackedPosition = DummyPosition;
            }
        }

        public static void UnregisterLocation(LocationData data)
        {
            Locations.Remove(data);
            GetLocations(data._locationId).Remove(data);

            if (data._isTracked)
            {
                TrackedLocations.Remove(data);
                _lastTrackedPosition = DummyPosition;
            }
        }

        /// <summary>
        /// Room ids run from _startRoomId across the volume's x*y*z rooms: start 10 with rooms (2,
        /// 1, 3) maps ids 10 to 15. A later volume with the same ids replaces the earlier entries.
        /// </summary>
        public static void RegisterRoomAreas(RoomsData data)
        {
            var num = data._numRooms;
            var numRooms = num.x * num.y * num.z;

            for (int i = 0; i < numRooms; i++)
            {
                RoomsByRoomId[data._startRoomId + i] = data;
            }

            Rooms.Add(data);
            _needSortRooms = true;
            _lastTrackedPosition = DummyPosition;
        }

        public static void UnregisterRoomAreas(RoomsData data)
        {
            Rooms.Remove(data);
            _lastTrackedPosition = DummyPosition;
        }

        public static Texture GetMapTexture()
        {
            CreateMapTextureIfNotYet();

            return _mapTexture;
        }

        /// <summary>
        /// The texture is baked at most once. With a custom map prefab configured and no texture
        /// baked, GetMapTexture returns null.
        /// </summary>
        public static void CreateMapTextureIfNotYet()
        {
            if (_mapTexture == null && MapConfig._customMapPrefab == null)
            {
                CreateMapTexture();
            }
        }

        /// <summary>
        /// Both this method and GetRandomPose pick a random location among those registered under
        /// the id.
        /// </summary>
        public static Transform GetLocationTransform(int locationId)
        {
            return GetLocation(locationId)._zone._transform;
        }

        public static Pose GetRandomPose(int locationId)
        {
            return ZoneUtil.GetRandomPose(GetLocation(locationId)._zone);
        }

        public static IEnumerable<LocationData> GetLocationsForMap()
        {
            return Locations.Where(l => l._isVisibleOnMap);
        }

        public static Vector3 GetRandomPosition(int roomId, int areaIndex)
        {
            return GetRandomPosition(GetRooms(roomId), roomId, areaIndex);
        }

        public static Vector3 GetRandomPosition(RoomsData rooms, int roomId, int areaIndex, float randomness = 1f,
            int numTry = 20)
        {
            return RoomsUtil.GetRandomPosition(rooms, roomId, areaIndex, randomness, numTry);
        }

        public static void TrackPositionOnce(Vector3 position)
        {
            TrackPosition(position);
        }

        public static RoomsData GetRooms(int roomId)
        {
            return CollectionsUtil.GetOrNull(roomId, RoomsByRoomId);
        }

        /// <summary>
        /// An overridden map position is used as it is; otherwise the zone position for a zero
        /// offset is projected onto the map.
        /// </summary>
        public static Vector2 GetNormalizedOnMap(LocationData data)
        {
            var normalized = data._overrideOnMapPosition
                ? data._overridenPosition
                : GetNormalizedOnMap(ZoneUtil.GetPosition(data._zone, Vector3.zero));

            return normalized;
        }

        /// <summary>
        /// World x becomes the map's horizontal axis and world z its vertical axis; y is ignored.
        /// </summary>
        public static Vector2 GetNormalizedOnMap(Vector3 position)
        {
            float normalizedX = GetNormalizedOnMap(position.x, 0);
            float normalizedY = GetNormalizedOnMap(position.z, 2);
            return new Vector2(normalizedX, normalizedY);
        }

        /// <summary>
        /// Setting the ids to -1 makes the first room found count as a new room, so RoomChanged
        /// fires and both lists are filled. TrackedLocationId is kept.
        /// </summary>
        public static void StartTracking(Transform transformCharacter)
        {
            TransformCharacter = transformCharacter;
            AreaIndex = -1;
            RoomId = -1;
            _lastTrackedPosition = DummyPosition;
        }

        /// <summary>
        /// Only clears the transform, so LateUpdate skips tracking while the ids and lists keep
        /// their last values.
        /// </summary>
        public static void StopTracking()
        {
            TransformCharacter = null;
        }

        private void LateUpdate()
        {
            if (TransformCharacter != null)
            {
                ProcessTracking();
            }
        }

        private static void DispatchAreaChanged()
        {
            OnAreaChanged();
        }

        private static void DispatchRoomChanged()
        {
            OnRoomChanged();
        }

        private static void DispatchTrackedLocationChanged()
        {
            OnTrackedLocationChanged();
        }

        private static void CreateMapTexture()
        {
            bool wasOcclusionActive = CullingModule.IsOcclusionActive;
            var bounds = MapConfig._mapBounds;
            var textureToSave = MapConfig._mapTextureHeight;
            // Width follows the x to z aspect of the bounds: a height of 512 with bounds 200 by
            // 100 gives 1024.
            var textureToSaveWidth = (int)(textureToSave * bounds.size.x / bounds.size.z);
            // The camera sits at the center of the top face of the bounds. The orthographic size
            // is half the z extent, so the view spans the depth of the bounds and, through the
            // texture aspect, their width.
            var goalPosition = bounds.center + Vector3.up * bounds.extents.y;
            var goalRotation = Quaternion.Euler(MapConfig._cameraEulerAngles);
            var goalPose = new Pose(goalPosition, goalRotation);
            float orthographicSize = bounds.size.z / 2f;

            _mapTexture = PoolTextures.Get(textureToSaveWidth, textureToSave, TextureFormat.RGB24, false);

            // Occlusion is off during the bake and is turned back on only if it was on before.
            if (wasOcclusionActive)
            {
                CullingModule.DeactivateOcclusion();
            }

            CamerasModule.BakeTo(_mapTexture, goalPose, orthographicSize, RenderingModel.QualityAa);

            if (wasOcclusionActive)
            {
                CullingModule.ActivateOcclusion();
            }
        }

        /// <summary>
        /// Mathf.InverseLerp clamps, so positions outside the bounds map to 0 or 1; index 0 is x
        /// and index 2 is z.
        /// </summary>
        private static float GetNormalizedOnMap(float position, int index)
        {
            var bounds = MapConfig._mapBounds;
            float start = bounds.min[index];
            float end = bounds.max[index];
            return Mathf.InverseLerp(start, end, position);
        }

        private static LocationData GetLocation(int locationId)
        {
            return RandomUtil.GetRandomFrom(GetLocations(locationId));
        }

        private static void ProcessTracking()
        {
            Vector3 nowPosition = TransformCharacter.position;
            // Compares against the position of the last recorded change, not the last frame, so
            // while nothing changes, every frame at least one unit away tracks again.
            bool hasChanged = (nowPosition - _lastTrackedPosition).sqrMagnitude >= MinDeltaSqrMagnitude;

            if (hasChanged)
            {
                TrackPosition(nowPosition);
            }
        }

        private static void TrackPosition(Vector3 position)
        {
            // Sorting comes first because both searches stop at the first volume or zone that
            // matches, so list order settles overlaps.
            SortIfNeed(ref _needSortRooms, Rooms, RoomsData.Comparison);
            SortIfNeed(ref _needSortTrackedLocations, TrackedLocations, LocationData.Comparison);
            ProcessRoomAreas(position);
            ProcessTrackedLocations(position);
        }

        private static void SortIfNeed<T>(ref bool needSort, List<T> list, Comparison<T> comparison)
        {
            if (needSort)
            {
                list.Sort(comparison);
                needSort = false;
            }
        }

        private static void ProcessRoomAreas(Vector3 position)
        {
            bool foundRoom = TrackRoomArea(position, out int roomId, out int areaIndex);

            // When no volume contains the position, the ids and lists keep their previous values.
            if (foundRoom)
            {
                bool isNewArea = AreaIndex != areaIndex;
                bool isNewRoom = RoomId != roomId;
                bool hasChanged = isNewArea || isNewRoom;

                AreaIndex = areaIndex;
                RoomId = roomId;

                if (hasChanged)
                {
                    _lastTrackedPosition = position;
                    RoomsUtil.GetNearbyAreas(_lastRooms, areaIndex, NearbyAreas);

                    // A room change raises only RoomChanged, even if the area index changed too;
                    // AreaChanged fires for a new area in the same room.
                    if (isNewRoom)
                    {
                        RoomsUtil.GetRoomsToObserve(_lastRooms, roomId, EventSettings.UseNearbyRooms, RoomsToObserve);
                        DispatchRoomChanged();
                    }
                    else
                    {
                        DispatchAreaChanged();
                    }
                }
            }
        }

        private static bool TrackRoomArea(Vector3 position, out int roomId, out int areaIndex)
        {
            roomId = -1;
            areaIndex = -1;

            foreach (var rooms in Rooms)
            {
                if (RoomsUtil.TryTrackPosition(position, rooms, out roomId, out areaIndex))
                {
                    // Kept so that nearby areas and observed rooms are computed on the volume that
                    // matched.
                    _lastRooms = rooms;

                    return true;
                }
            }

            return false;
        }

        private static void ProcessTrackedLocations(Vector3 position)
        {
            var locationData = TrackLocation(position);
            // When no zone contains the position, the id is 0.
            int locationId = locationData?._locationId ?? 0;
            bool hasChanged = locationId != TrackedLocationId;

            if (hasChanged)
            {
                TrackedLocationId = locationId;
                _lastTrackedPosition = position;
                DispatchTrackedLocationChanged();
            }
        }

        private static LocationData TrackLocation(Vector3 position)
        {
            foreach (var location in TrackedLocations)
            {
                if (ZoneUtil.IsInZone(location._zone, position))
                {
                    return location;
                }
            }

            return null;
        }

        private static List<LocationData> GetLocations(int id)
        {
            return CollectionsUtil.GetOrAddNew(id, LocationsById);
        }
    }
}
