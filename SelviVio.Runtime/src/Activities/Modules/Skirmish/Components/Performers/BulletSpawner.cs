/*
 * Draws paintball effects for one activity: bullets for strikes, paint splashes for player hits
 * and traces where shots meet obstacles. The same three kinds of data arrive from BulletsModel
 * events and from Photon chat data events. Both paths require a matching activity id, and network
 * data is also accepted only when another user sent it. Bullets and splashes are skipped when they
 * are too far from the local character. All three effects are taken from the prefab pool.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Models;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Prefabs;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers
{
    public class BulletSpawner : BaseActivityComponent
    {
        /// <summary>
        /// This is a squared distance: 10000 means 100 world units, so a strike starting 120 units
        /// away (14400) is skipped.
        /// </summary>
        private const float MaxSqrDistance = 10000f;
        /// <summary>
        /// This is how many traces are kept at once; the oldest is released when a new one pushes
        /// the count past this.
        /// </summary>
        private const int MaxNumTraces = 100;
        private const float SplashDelay = 2.0f;

        [SerializeField] private Bullet _bulletPrefab;
        [SerializeField] private GameObject _splashPrefab;
        [SerializeField] private GameObject _tracePrefab;

        /// <summary>
        /// The queue holds the oldest trace first, so Dequeue returns the one to release.
        /// </summary>
        private readonly Queue<GameObject> _traces = new Queue<GameObject>();

        private static bool IsSuitablePosition(Vector3 position) => (NavigationModule.TransformCharacter.position - position).sqrMagnitude <= MaxSqrDistance;

        private void OnEnable()
        {
            BulletsModel.OnStrike += ModelStrikeHandler;
            BulletsModel.OnHitPlayer += ModelHitPlayerHandler;
            BulletsModel.OnObstacle += ModelObstacleHandler;

            PhotonChatService.DataEvents.AddHandler<StrikeVolatileData>(StrikeHandler);
            PhotonChatService.DataEvents.AddHandler<HitPlayerVolatileData>(HitPlayerHandler);
            PhotonChatService.DataEvents.AddHandler<ObstacleVolatileData>(ObstacleHandler);
        }

        private void OnDisable()
        {
            BulletsModel.OnStrike -= ModelStrikeHandler;
            BulletsModel.OnHitPlayer -= ModelHitPlayerHandler;
            BulletsModel.OnObstacle -= ModelObstacleHandler;

            PhotonChatService.DataEvents.RemoveHandler<StrikeVolatileData>(StrikeHandler);
            PhotonChatService.DataEvents.RemoveHandler<HitPlayerVolatileData>(HitPlayerHandler);
            PhotonChatService.DataEvents.RemoveHandler<ObstacleVolatileData>(ObstacleHandler);

            // Only traces are tracked and released here; bullets and splashes return to the pool
            // through their own callback or delay.
            RemoveTraces();
        }

        private void ModelStrikeHandler(StrikeVolatileData data) => SpawnBulletIfNeed(data, true);
        private void ModelHitPlayerHandler(HitPlayerVolatileData data) => SpawnSplashIfNeed(data, true);
        private void ModelObstacleHandler(ObstacleVolatileData data) => UpdateTracesIfNeed(data, true);

        private void StrikeHandler(StrikeVolatileData data) => SpawnBulletIfNeed(data, false);
        private void HitPlayerHandler(HitPlayerVolatileData data) => SpawnSplashIfNeed(data, false);
        private void ObstacleHandler(ObstacleVolatileData data) => UpdateTracesIfNeed(data, false);

        private void SpawnBulletIfNeed(StrikeVolatileData data, bool isDataFromModel)
        {
            if (IsSuitableForSpawn(data, isDataFromModel) == false) return;
            // The check uses the world StartPosition, even when AddBullet later re-anchors the
            // start to the sender's character.
            if (IsSuitablePosition(data.StartPosition) == false) return;

            AddBullet(data);
        }

        private void AddBullet(StrikeVolatileData data)
        {
            var instance = PoolPrefabs.Get(_bulletPrefab);

            var startPosition = data.StartPosition;
            // When the sender's character exists locally, its transform turns the local offset
            // back into a world point, so the bullet leaves from that character as placed here.
            // Otherwise the sent world position is used.
            var localCharacter = CharacterModule.GetOtherLocalCharacter(data.SenderUserId);
            if (localCharacter != null)
            {
                startPosition = localCharacter.TransformPoint(data.StartPositionLocal);
            }
            // The bullet calls BulletFinishHandler when done, which returns it to the pool.
            instance.Init(data, startPosition, BulletFinishHandler);
        }

        private void BulletFinishHandler(Bullet instance) => PoolPrefabs.Release(instance, _bulletPrefab);

        private void SpawnSplashIfNeed(HitPlayerVolatileData data, bool isDataFromModel)
        {
            if (IsSuitableForSpawn(data, isDataFromModel) == false) return;

            // The hit user may be the local one, whose character comes from a different lookup. If
            // neither lookup finds a character, no splash is made.
            BaseLocalCharacterEntity otherCharacter = data.OtherId == UsersModel.CurrentUserId
                ? CharacterModule.GetMyLocalCharacter()
                : CharacterModule.GetOtherLocalCharacter(data.OtherId);
            if (otherCharacter != null)
            {
                var position = otherCharacter.Position + data.PositionRelativeToPlayer;
                AddSplashIfSuitable(position);
            }
        }

        private void UpdateTracesIfNeed(ObstacleVolatileData data, bool isDataFromModel)
        {
            if (IsSuitableForSpawn(data, isDataFromModel) == false) return;

            UpdateTraces(data.Pose);
        }

        private bool IsSuitableForSpawn(VolatileActivityData data, bool isDataFromModel)
        {
            // Model data passes for any sender; network data passes only when
            // UsersModel.IsSenderOtherUser is true.
            return data.ActivityId == ActivityId && (isDataFromModel || UsersModel.IsSenderOtherUser(data));
        }

        private void AddSplashIfSuitable(Vector3 position)
        {
            if (IsSuitablePosition(position) == false) return;

            var instance = PoolPrefabs.Get(_splashPrefab);
            instance.transform.SetPositionAndRotation(position, Quaternion.identity);

            // Splashes return to the pool after SplashDelay (2 seconds).
            PrefabsModule.ReleaseAfter(SplashDelay, instance, _splashPrefab);
        }

        private void UpdateTraces(Pose pose)
        {
            AddTrace(pose);
            // Because the trace is added before trimming, the queue briefly holds 101 traces, then
            // the oldest is released.
            RemoveOldestTraceIfNeed();
        }

        private void AddTrace(Pose pose)
        {
            var instance = PoolPrefabs.Get(_tracePrefab);
            instance.transform.SetPositionAndRotation(pose.position, pose.rotation);

            _traces.Enqueue(instance);
        }

        private void RemoveOldestTraceIfNeed()
        {
            if (_traces.Count <= MaxNumTraces) return;

            RemoveOldestTrace();
        }

        private void RemoveOldestTrace() => PoolPrefabs.Release(_traces.Dequeue(), _tracePrefab);

        private void RemoveTraces()
        {
            while (_traces.Count > 0)
            {
                RemoveOldestTrace();
            }
        }
    }
}
