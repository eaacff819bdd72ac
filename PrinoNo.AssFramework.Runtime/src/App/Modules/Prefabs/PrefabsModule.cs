/*
 * Defers returning pooled prefab instances. ReleaseAfter queues an instance with a due time, and
 * the singleton's Update hands each due entry to PoolPrefabs.Release and drops it from the queue.
 */
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Prefabs
{
    public class PrefabsModule : BaseMonoModule<PrefabsModule>
    {
        private readonly struct DelayedRelease
        {
            public readonly GameObject InstanceToRelease;
            public readonly GameObject Prefab;
            public readonly Transform Parent;
            /// <summary>
            /// An absolute Time.time value, not a remaining delay.
            /// </summary>
            public readonly float ReleaseTime;

            public DelayedRelease(GameObject instance, GameObject prefab, Transform parent, float releaseTime)
            {
                InstanceToRelease = instance;
                Prefab = prefab;
                Parent = parent;
                ReleaseTime = releaseTime;
            }
        }

        private readonly List<DelayedRelease> _delayedReleases = new List<DelayedRelease>();

        /// <summary>
        /// The due time uses scaled Time.time. A delay of 2 at time 10 releases on the first frame
        /// where Time.time is at least 12. A zero or negative delay releases on the next Update.
        /// </summary>
        public static void ReleaseAfter(float delay, GameObject instance, GameObject prefab, Transform parent = null)
        {
            var releaseTime = Time.time + delay;
            var delayedRelease = new DelayedRelease(instance, prefab, parent, releaseTime);
            Instance._delayedReleases.Add(delayedRelease);
        }

        private void Update()
        {
            var currentTime = Time.time;
            // Walking backwards keeps RemoveAt from shifting entries that have not been visited
            // yet.
            for (var i = _delayedReleases.Count - 1; i >= 0; i--)
            {
                var release = _delayedReleases[i];
                if (currentTime >= release.ReleaseTime)
                {
                    PoolPrefabs.Release(release.InstanceToRelease, release.Prefab, release.Parent);
                    _delayedReleases.RemoveAt(i);
                }
            }
        }
    }
}
