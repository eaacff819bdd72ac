/*
 * When its conditions are met, hands movement from physics to a NavMeshAgent and sends it toward
 * the last point recorded in the sibling TriggerHolder.
 */
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using UnityEngine;
using UnityEngine.AI;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;

namespace SelviVio.Runtime.App.Systems.Gameplay.Components
{
    [RequireComponent(typeof(ConditionsContainer), typeof(TriggerHolder))]
    public sealed class NavMeshMover : BaseConditionsHandler
    {
        [SerializeField] private NavMeshAgent _navMeshAgent;
        [SerializeField] private Rigidbody _rigidbody;
        [SerializeField, AutoSet] private TriggerHolder _triggerHolder;

        protected override void HandleConditionsRespected()
        {
            // The body is made kinematic first so physics does not fight the agent for the
            // transform.
            _rigidbody.isKinematic = true;
            // The agent must be active before SetDestination, since Unity rejects destinations on
            // an inactive agent.
            _navMeshAgent.enabled = true;
            _navMeshAgent.SetDestination(_triggerHolder._data.LastPoint);
        }
    }
}
