/*
 * Points a target transform along the forward of the BaseLocalCharacterEntity found on this object
 * or its parents, applying it in each late update from PlayerLoopModule. The entity is looked up
 * again on every enable, so moving the object under another character before enabling changes
 * which one it follows. Awake defaults the target to this object's transform.
 */
using SelviVio.Runtime.App.Modules.Character.Entities;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Components.Helpers
{
    public class CharacterDirectionFollower : MonoBehaviour, ILateUpdateLooped
    {
        [SerializeField]
        private Transform _transformTarget;
        [SerializeField]
        private float _multiplierY;
        [SerializeField]
        private bool _useReverse = true;

        private BaseLocalCharacterEntity _characterEntity = default!;

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            _transformTarget.SetDirection(_characterEntity.Forward, _useReverse, _multiplierY);
        }

        private void Awake()
        {
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
        }

        private void OnEnable()
        {
            _characterEntity = GetComponentInParent<BaseLocalCharacterEntity>();
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }
    }
}
