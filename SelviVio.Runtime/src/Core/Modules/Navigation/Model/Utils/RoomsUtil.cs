/*
 * Maps world positions onto a grid of rooms, each split into a grid of areas, and maps room and
 * area ids back to positions. TryTrackPosition turns a position into a cell of the combined grid
 * and splits that cell into room and area ids. GetPosition reverses the split, and
 * GetRandomPosition uses it to raycast down onto floor inside an area.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using PrinoNo.CoreLib.Runtime.Constants;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.Utils
{
    public static class RoomsUtil
    {
        /// <summary>
        /// Area indices start at 1, so the area at offset 0 of a room is 1, while room ids start at
        /// the volume's _startRoomId.
        /// </summary>
        private const int StartArea = 1;

        public static bool TryTrackPosition(Vector3 position, RoomsData data, out int roomId, out int areaIndex)
        {
            roomId = - 1;
            areaIndex = - 1;
            var size = data._size;
            float offsetY = data._offsetY;
            var inLocalSpace = TransformUtil.ToLocalUnscaled(data._transformRooms, position);

            // In x and z the volume is centered on the transform, so a point is inside when twice
            // its local coordinate lies within the size; y instead runs from offsetY up to offsetY
            // plus size.y.
            if (inLocalSpace.x * 2f < -size.x || inLocalSpace.x * 2f > size.x)
            {
                return false;
            }

            if (inLocalSpace.y < offsetY || inLocalSpace.y > offsetY + size.y)
            {
                return false;
            }

            if (inLocalSpace.z * 2f < -size.z || inLocalSpace.z * 2f > size.z)
            {
                return false;
            }

            var numAreasRoom = data._numAreas;
            var numRooms = data._numRooms;
            var numAreas = numAreasRoom * numRooms;
            // Cells count areas across all rooms on each axis. With size.x 10, two rooms of two
            // areas each and local x 3, the cell is 4 * (0.3 + 0.5) = 3.2, truncated to 3.
            // Clamping keeps a point on the far face in the last cell.
            int x = (int)Mathf.Clamp(numAreas.x * (inLocalSpace.x / size.x + 0.5f), 0, numAreas.x - 1);
            int y = (int)Mathf.Clamp(numAreas.y * ((inLocalSpace.y - offsetY) / size.y), 0, numAreas.y - 1);
            int z = (int)Mathf.Clamp(numAreas.z * (inLocalSpace.z / size.z + 0.5f), 0, numAreas.z - 1);
            // Continuing the example, cell 3 splits into area coordinate 3 % 2 = 1 and room
            // coordinate 3 / 2 = 1.
            int areaX = x % numAreasRoom.x;
            int areaY = y % numAreasRoom.y;
            int areaZ = z % numAreasRoom.z;
            int roomX = x / numAreasRoom.x;
            int roomY = y / numAreasRoom.y;
            int roomZ = z / numAreasRoom.z;

            areaIndex = StartArea + GetIndexOffset(numAreasRoom, areaX, areaY, areaZ);
            roomId = GetRoomId(data._startRoomId, numRooms, roomX, roomY, roomZ);

            return true;
        }

        public static int GetRoomId(int startRoomId, Vector3Int numRooms, int roomX, int roomY, int roomZ)
        {
            return startRoomId + GetIndexOffset(numRooms, roomX, roomY, roomZ);
        }

        public static void GetNearbyAreas(RoomsData data, int areaIndex, List<int> result)
        {
            GetNearby(data._numAreas, StartArea, areaIndex, result);
        }

        public static void GetRoomsToObserve(RoomsData data, int roomId, bool useNearby, List<int> result)
        {
            if (useNearby)
            {
                GetNearby(data._numRooms, data._startRoomId, roomId, result);
            }
            else
            {
                result.Clear();
                result.Add(roomId);
            }
        }

        /// <summary>
        /// Each try takes x and z offsets from RandomUtil.GetRandomPlusMinus with half the
        /// randomness, in units of one area. It then casts from the area's top face to its bottom
        /// face. A try succeeds only if the first hit among the floor, blocker and character layers
        /// is on the floor layer. The last try falls back to the bottom point moved down by
        /// offsetY. A numTry of zero or less returns Vector3.zero.
        /// </summary>
        public static Vector3 GetRandomPosition(RoomsData rooms, int roomId, int areaIndex, float randomness, int numTry)
        {
            for (int i = 0; i < numTry; i++)
            {
                float halfRandom = randomness / 2f;
                float randomX = RandomUtil.GetRandomPlusMinus(halfRandom);
                float randomZ = RandomUtil.GetRandomPlusMinus(halfRandom);
                Vector3 randomFrom = GetPosition(rooms, roomId, areaIndex, new Vector3(randomX, 0.5f, randomZ));
                Vector3 randomTo = GetPosition(rooms, roomId, areaIndex, new Vector3(randomX, -0.5f, randomZ));
                Vector3 direction = (randomTo - randomFrom);
                Vector3 normalized = direction.normalized;
                float distance = direction.magnitude;
                var layerMask = (int)Layers.TriggerBlockers | (int)Layers.FloorMask | (int)Layers.CharactersMask;
                bool hitFloor = Physics.Raycast(randomFrom, normalized, out var rayHit, distance, layerMask);

                if (hitFloor && rayHit.collider.gameObject.layer == Layers.Floor)
                {
                    return rayHit.point;
                }

                if (i == numTry - 1)
                {
                    return randomTo - Vector3.up * rooms._offsetY;
                }
            }

            return Vector3.zero;
        }

        public static Vector3 GetPosition(RoomsData data, Vector3Int roomXyz, Vector3Int areaXyz,
            Vector3 normalized)
        {
            var numAreasRoom = data._numAreas;
            var numRooms = data._numRooms;
            float offsetY = data._offsetY;
            var size = data._size;
            var numAreas = numAreasRoom * numRooms;
            // The global cell is the room coordinate times areas per room, plus the area
            // coordinate. Adding Half3 moves to the cell center, so offsets from -0.5 to 0.5 span
            // the cell, and a y offset of 0.5 is its top face.
            var xyz = roomXyz * numAreasRoom + areaXyz;
            var positionInLocalSpace = normalized + CoreLibValues.Half3 + xyz;
            float posX = -size.x / 2f + size.x * positionInLocalSpace.x / numAreas.x;
            float posY = offsetY + size.y * positionInLocalSpace.y / numAreas.y;
            float posZ = -size.z / 2f + size.z * positionInLocalSpace.z / numAreas.z;
            var positionCenteredInLocalSpace = new Vector3(posX, posY, posZ);

            return TransformUtil.ToWorldUnscaled(data._transformRooms, positionCenteredInLocalSpace);
        }

        private static Vector3 GetPosition(RoomsData data, int roomId, int areaIndex, Vector3 normalized)
        {
            Vector3Int roomXyz = GetXyz(data._numRooms, roomId - data._startRoomId);
            Vector3Int areaXyz = GetXyz(data._numAreas, areaIndex - StartArea);
            return GetPosition(data, roomXyz, areaXyz, normalized);
        }

        /// <summary>
        /// Flattens coordinates with x varying fastest: for num (2, 2, 2), the coordinates (1, 0,
        /// 1) give 1 + 0 + 4 = 5.
        /// </summary>
        private static int GetIndexOffset(Vector3Int num, int x, int y, int z)
        {
            return x + num.x * y + num.x * num.y * z;
        }

        /// <summary>
        /// Inverse of GetIndexOffset: offset 5 with num (2, 2, 2) gives z = 5 / 4 = 1, a remainder
        /// of 1, y = 0 and x = 1.
        /// </summary>
        private static Vector3Int GetXyz(Vector3Int num, int indexOffset)
        {
            int numPerY = num.x * num.y;
            int z = indexOffset / numPerY;
            int remaining = indexOffset % numPerY;
            int y = remaining / num.x;
            int x = remaining % num.x;

            return new Vector3Int(x, y, z);
        }

        /// <summary>
        /// Clears result, then adds i plus the flattened offset of every x, y and z in -1..1. These
        /// are 27 candidates, including i itself. Only ids from start to start plus the cell count
        /// minus one are kept.
        /// </summary>
        private static void GetNearby(Vector3Int num, int start, int i, ICollection<int> result)
        {
            int max = start + num.x * num.y * num.z - 1;

            result.Clear();

            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    for (int z = -1; z <= 1; z++)
                    {
                        int id = GetIndexOffset(num, x, y, z) + i;

                        if (id >= start && id <= max)
                        {
                            result.Add(id);
                        }
                    }
                }
            }
        }
    }
}
