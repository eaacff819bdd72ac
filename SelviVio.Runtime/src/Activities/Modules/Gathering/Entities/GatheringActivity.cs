/*
 * Runs a gathering activity that spawns pooled items at random poses in configured locations when
 * it starts and releases them all when it finishes. Each gathered item adds its score to the
 * scoreboard, goes back to the pool and lowers the per-group and total counts. A group is topped
 * up with its respawn count when the total falls below the minimum and the group is at or below
 * its own threshold. Settings.SpawnMultiplier scales every count and threshold.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Gathering.Components;
using SelviVio.Runtime.Activities.Modules.Gathering.Model.Data;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Gathering.Entities
{
    public class GatheringActivity : ActivityWithScoreboard<GatheringSettings>
    {
        [Serializable]
        private class SpawnGroup
        {
            /// <summary>
            /// _locationId picks the NavigationModule location whose transform parents the items
            /// and whose random poses place them.
            /// </summary>
            [SerializeField, LocationEnum] public int _locationId;
            [SerializeField] public GatheringItem[] _prefabs = Array.Empty<GatheringItem>();
            [SerializeField] public int _maxNumWhenCanReSpawn = 5;
            [SerializeField] public int _numToReSpawn = 5;
            [SerializeField] public int _numToSpawn = 50;
        }
        
        [SerializeField] private int _minTotalNum = 20;
        [SerializeField] private SpawnGroup[] _spawnGroups = Array.Empty<SpawnGroup>();

        /// <summary>
        /// Live items grouped by the prefab they came from, since releasing an item to the pool
        /// needs its prefab.
        /// </summary>
        private readonly Dictionary<GatheringItem, List<GatheringItem>>
            _itemsByPrefab = new Dictionary<GatheringItem, List<GatheringItem>>();
        
        private readonly Dictionary<SpawnGroup, int> _numBySpawnGroup = new Dictionary<SpawnGroup, int>();

        /// <summary>
        /// Sum of live items across all groups, compared with the scaled minimum.
        /// </summary>
        private int _totalNum;
        
        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            
            foreach (SpawnGroup spawnGroup in _spawnGroups)
            {
                Spawn(spawnGroup);
            }
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            
            ReleaseItems();
        }
        
        private void GatheredHandler(GatheringItem item, GatheringItem prefab, object group, int scoreToAdd)
        {
            var spawnGroup = (SpawnGroup)group;

            // Thresholds are floats after scaling; with a multiplier of 1.5, a _minTotalNum of 20
            // becomes 30.
            float maxNumWhenCanReSpawn = spawnGroup._maxNumWhenCanReSpawn * Settings.SpawnMultiplier;
            float minTotalNum = _minTotalNum * Settings.SpawnMultiplier;
            
            ScoreboardModel.AddVisualScore(_activityId, scoreToAdd);
            PoolPrefabs.Release(item, prefab);
            GetItems(prefab).Remove(item);

            _numBySpawnGroup[spawnGroup] = GetNum(spawnGroup) - 1;
            _totalNum--;
            
            // Example with multiplier 1, _minTotalNum 20 and _maxNumWhenCanReSpawn 5: a gather
            // that leaves 19 items in total and 5 in this group respawns, while one that leaves 25
            // in total does nothing.
            if (_totalNum < minTotalNum && _numBySpawnGroup[spawnGroup] <= maxNumWhenCanReSpawn)
            {
                // Called with the respawn flag, so this spawns the respawn count rather than the
                // full initial count.
                Spawn(spawnGroup, true);
            }
        }

        private List<GatheringItem> GetItems(GatheringItem prefab) => _itemsByPrefab.GetOrAddNew(prefab);
        private int GetNum(SpawnGroup spawnGroup) => spawnGroup.GetOrDefault(_numBySpawnGroup);

        private void ReleaseItems()
        {
            foreach (KeyValuePair<GatheringItem, List<GatheringItem>> items in _itemsByPrefab)
            {
                PoolPrefabs.ReleaseAndClear(items.Value, items.Key);
            }

            // Counts are reset so the next run starts from zero, in step with the released items.
            _numBySpawnGroup.Clear();
            _totalNum = 0;
        }

        private void Spawn(SpawnGroup spawnGroup, bool isReSpawning = false)
        {
            float num = (isReSpawning ? spawnGroup._numToReSpawn : spawnGroup._numToSpawn) * Settings.SpawnMultiplier;
            
            // num is a float, so a fractional count rounds up: 5 times 1.5 is 7.5, and the loop
            // spawns 8 items.
            for (var i = 0; i < num; i++)
            {
                Transform parentTransform = NavigationModule.GetLocationTransform(spawnGroup._locationId);
                Vector3 position = NavigationModule.GetRandomPose(spawnGroup._locationId).position;
                Quaternion rotation = RandomUtil.GetRandomRotationY();
                GatheringItem prefab = RandomUtil.GetRandomFrom(spawnGroup._prefabs);
                GatheringItem item = PoolPrefabs.Get(prefab, parentTransform, false);
                
                item.transform.SetPositionAndRotation(position, rotation);
                // Wiring GatheredHandler here ties each pooled item to the group it was spawned
                // for, even if it served another group before.
                item.InitWith(prefab, spawnGroup, GatheredHandler);
                GetItems(prefab).Add(item);

                _numBySpawnGroup[spawnGroup] = GetNum(spawnGroup) + 1;
                _totalNum++;
            }
        }
    }
}
