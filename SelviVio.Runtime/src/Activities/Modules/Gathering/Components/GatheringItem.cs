/*
 * A spawned gathering item. Once its base conditions are respected, it turns on its effect object
 * and, after a delay, reports itself, its prefab, its spawn group and its score to the callback
 * given in InitWith. The active effect also guards against scheduling the report twice, and
 * OnEnable clears it so a pooled item can be gathered again.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Gathering.Components
{
    public sealed class GatheringItem : BaseConditionsHandler
    {
        [SerializeField] private float _delayBeforeGathered = 1f;
        [SerializeField] private int _scoreToAdd = 1;
        [SerializeField] private GameObject _gameObjectEffect;

        /// <summary>
        /// No-op default, so an item that was never passed to InitWith reports nothing.
        /// </summary>
        private Action<GatheringItem, GatheringItem, object, int> _onGathered =
            (GatheringItem _, GatheringItem _, object _, int _) => {};

        private GatheringItem _prefab;
        private object _spawnGroup;

        public void InitWith(GatheringItem prefab, object spawnGroup,
            Action<GatheringItem, GatheringItem, object, int> onGathered)
        {
            _onGathered = onGathered;
            _prefab = prefab;
            _spawnGroup = spawnGroup;
        }
        
        protected override void HandleConditionsRespected()
        {
            if (!_gameObjectEffect.activeSelf)
            {
                _gameObjectEffect.SetActive(true);
                
                CoroutinesUtil.CallAfter(_delayBeforeGathered, this, DispatchOnGathered);
            }
        }
        
        private void OnEnable() => _gameObjectEffect.SetActive(false);

        private void DispatchOnGathered()
        {
            _onGathered.Invoke(this, _prefab, _spawnGroup, _scoreToAdd);
        }
    }
}
