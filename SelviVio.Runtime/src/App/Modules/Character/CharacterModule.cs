/*
 * Keeps, in static state, the player's own local character and the other users' local characters,
 * creating them from prefabs supplied by PhotonPunService and destroying them on request. Other
 * characters are held twice: in a dictionary keyed by user id for lookups, and in a list for
 * iteration. CreateOtherCharacterIfNotExist and the destroy methods update both, while
 * CreateOtherCharacter on its own returns an instance that neither collection holds. Methods that
 * act on the player's character use it without a null check, so CreateMyLocalCharacter has to run
 * before them. Hit tests treat each other character as an upright cylinder over its position, and
 * can march a ray through them.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.PhotonPun;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character
{
    public class CharacterModule : BaseModule<CharacterModule>
    {
        /// <summary>
        /// Raised with the new character's transform after CreateMyLocalCharacter has stored it;
        /// the empty default handler lets it be invoked without a null check.
        /// </summary>
        public static event Action<Transform> OnMyLocalCharacterCreated = _ => { };
        /// <summary>
        /// Lookup by user id, kept in step with OtherLocalCharacters, which supplies the iteration
        /// order for hit tests and LOD updates.
        /// </summary>
        private static readonly Dictionary<int, OtherLocalCharacterEntity> OtherLocalCharacterByUserId = new();
        private static readonly List<OtherLocalCharacterEntity> OtherLocalCharacters = new();
        /// <summary>
        /// Null until CreateMyLocalCharacter runs and again after DestroyMyLocalCharacter;
        /// ActivateFeature, ActivateSelfie, DeactivateSelfie and TeleportMe dereference it
        /// directly.
        /// </summary>
        private static MyLocalCharacterEntity _myLocalCharacter;
        /// <summary>
        /// Cached transform of _myLocalCharacter, set and cleared together with it.
        /// </summary>
        private static Transform _transformMyCharacter;

        public static void ActivateFeature(int index)
        {
            _myLocalCharacter.ActivateFeature(index);
        }

        public static void ActivateSelfie()
        {
            _myLocalCharacter.ActivateSelfie();
        }

        public static void ChangeMyCharacterParent(Transform parent)
        {
            // Setting parent through the property keeps the world transform, so Unity rescales
            // localScale to offset the new parent's scale; forcing it back to one makes the
            // character take on the parent's scale.
            _transformMyCharacter.parent = parent;
            _transformMyCharacter.localScale = Vector3.one;
        }

        public static MyLocalCharacterEntity CreateMyLocalCharacter(int userId)
        {
            _myLocalCharacter =
                CreateLocalCharacter<MyLocalCharacterEntity>(PhotonPunService.PrefabIdKind.MyLocalCharacter, userId);
            _transformMyCharacter = _myLocalCharacter.transform;
            OnMyLocalCharacterCreated(_transformMyCharacter);
            return _myLocalCharacter;
        }

        public static void CreateMyNetworkCharacter(Pose startPose)
        {
            // Unity's null check also treats a destroyed transform as absent, so the network
            // character spawns at the local character's current pose only while that character is
            // alive, and at startPose otherwise.
            var pose = _transformMyCharacter != null ? _transformMyCharacter.GetPose() : startPose;
            PhotonPunService.Instantiate(PhotonPunService.PrefabIdKind.NetworkCharacter, pose);
        }

        public static OtherLocalCharacterEntity CreateOtherCharacter(int userId)
        {
            return CreateLocalCharacter<OtherLocalCharacterEntity>(PhotonPunService.PrefabIdKind.OtherLocalCharacter,
                userId);
        }

        public static void CreateOtherCharacterIfNotExist(int userId)
        {
            // A user id that is already present is ignored, so repeated calls never create a
            // second instance.
            if (!IsOtherCharacterExist(userId))
            {
                OtherLocalCharacterByUserId[userId] = CreateOtherCharacter(userId);
                OtherLocalCharacters.Add(OtherLocalCharacterByUserId[userId]);
            }
        }

        public static void DeactivateSelfie()
        {
            _myLocalCharacter.DeactivateSelfie();
        }

        public static void DestroyAllOtherCharacters()
        {
            // Unity defers Destroy to the end of the frame, but both collections are emptied right
            // away, so lookups stop finding these characters immediately.
            OtherLocalCharacters.ForEach(o => UnityEngine.Object.Destroy(o.gameObject));
            OtherLocalCharacters.Clear();
            OtherLocalCharacterByUserId.Clear();
        }

        public static void DestroyMyLocalCharacter()
        {
            // Does nothing when there is no character, so it can be called more than once.
            if (_myLocalCharacter != null)
            {
                UnityEngine.Object.Destroy(_myLocalCharacter.gameObject);
                _myLocalCharacter = null;
                _transformMyCharacter = null;
            }
        }

        public static void DestroyOtherCharacterIfExist(int userId)
        {
            if (IsOtherCharacterExist(userId))
            {
                DestroyOtherCharacter(userId);
            }
        }

        /// <summary>
        /// A character is hit when position lies at most height above its base and within radius
        /// horizontally; there is no lower bound on y. Example: character at (0,0,0), position
        /// (0.2,1.0,0.2): 0.04+0.04=0.08 ≤ 0.1225 and 1.0 ≤ 1.8, so it matches. The first match in
        /// list order wins.
        /// </summary>
        public static OtherLocalCharacterEntity GetIntersectedCharacterIfExist(Vector3 position, float height = 1.8f,
            float radius = 0.35f)
        {
            foreach (var otherLocalCharacter in OtherLocalCharacters)
            {
                var direction = position - otherLocalCharacter.Position;
                if (direction.y <= height && direction.x * direction.x + direction.z * direction.z <= radius * radius)
                {
                    return otherLocalCharacter;
                }
            }

            return null;
        }

        public static OtherLocalCharacterEntity GetIntersectedCharacterIfExist(Vector3 origin, Vector3 direction,
            float distance, out Vector3 point, float height = 1.8f, float radius = 0.35f)
        {
            // Sample count is 2 + distance/radius, so samples lie less than radius apart when
            // direction is a unit vector. Example: distance 1.4, radius 0.35 gives 6 samples, step
            // 0.28, last at 1.4; distance 1.0 gives 4.857, step ≈0.259, samples i=0..4, the last
            // at ≈1.04, a little past distance.
            var stepsNum = 2 + distance / radius;
            var step = distance / (stepsNum - 1f) * direction;
            for (var i = 0; i < stepsNum; i++)
            {
                // point is assigned inside the argument, so on a hit it already holds the sample
                // that matched.
                var characterIfExist = GetIntersectedCharacterIfExist(point = origin + step * i, height, radius);
                if (characterIfExist != null) return characterIfExist;
            }

            // On a miss point is reset to zero, not left at the last sample.
            point = Vector3.zero;
            return null;
        }

        public static MyLocalCharacterEntity GetMyLocalCharacter()
        {
            return _myLocalCharacter;
        }

        public static OtherLocalCharacterEntity GetOtherLocalCharacter(int userId)
        {
            // Reads only the dictionary, so a character made through CreateOtherCharacter alone is
            // not found here.
            return CollectionsUtil.GetOrNull(userId, OtherLocalCharacterByUserId);
        }

        public static IEnumerable<OtherLocalCharacterEntity> GetOtherLocalCharacters()
        {
            // Returns the live list, so callers see later changes, and creating or destroying a
            // character while enumerating it would throw.
            return OtherLocalCharacters;
        }

        public static void TeleportMe(ZoneData data)
        {
            TeleportMe(ZoneUtil.GetRandomPose(data));
        }

        public static void TeleportMe(int locationId)
        {
            TeleportMe(NavigationModule.GetRandomPose(locationId));
        }

        public static void TeleportMe(int roomId, int areaIndex)
        {
            // Starts from identity, then sets only the position and a random rotation about Y.
            var pose = Pose.identity;
            pose.position = NavigationModule.GetRandomPosition(roomId, areaIndex);
            pose.rotation = RandomUtil.GetRandomRotationY();
            TeleportMe(pose);
        }

        public static void UpdateCharactersLodMinMax()
        {
            if (_myLocalCharacter != null)
            {
                // The own character is refreshed with isMine true and every other character with
                // false.
                _myLocalCharacter.UpdateLodMinMax(true);
            }

            foreach (var otherLocalCharacter in OtherLocalCharacters)
            {
                otherLocalCharacter.UpdateLodMinMax(false);
            }
        }

        private static T CreateLocalCharacter<T>(PhotonPunService.PrefabIdKind prefabIdKind, int userId)
            where T : BaseLocalCharacterEntity
        {
            var prefab = PhotonPunService.GetPrefab(prefabIdKind);
            // The prefab is deactivated first so the copy is created inactive and InitWith can set
            // the user id before the instance is switched on; the prefab itself stays inactive
            // afterwards.
            prefab.SetActive(false);
            var instance = UnityEngine.Object.Instantiate(prefab);
            var entity = instance.GetComponentInChildren<T>();
            entity.InitWith(userId);
            instance.SetActive(true);
            return entity;
        }

        private static void DestroyOtherCharacter(int userId)
        {
            // Callers check existence first; the character is removed from both collections before
            // its GameObject is destroyed.
            var otherLocalCharacter = GetOtherLocalCharacter(userId);
            OtherLocalCharacterByUserId.Remove(userId);
            OtherLocalCharacters.Remove(otherLocalCharacter);
            UnityEngine.Object.Destroy(otherLocalCharacter.gameObject);
        }

        private static bool IsOtherCharacterExist(int userId)
        {
            return OtherLocalCharacterByUserId.ContainsKey(userId);
        }

        private static void TeleportMe(Pose pose)
        {
            // The navigation map texture is made ready before the character is moved.
            NavigationModule.CreateMapTextureIfNotYet();
            _myLocalCharacter.ApplyTeleport(pose);
        }
    }
}
