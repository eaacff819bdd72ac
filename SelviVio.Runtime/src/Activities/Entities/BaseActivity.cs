/*
 * Base for scene activities that register with ActivitiesModel while enabled and drive their run
 * cycle from model state changes for their id and a ConditionsContainer. Sleeping and Waking
 * states go through SleepOrWakeUp. While subscribed, condition changes go through
 * StartOrFinishGameRunning, which prepares a run when Waking with conditions met and finishes it
 * when Running with conditions failed. Preparing resets local data, requests server data and
 * notifies the model and PhotonChatService; finishing notifies both and shows a message.
 * Subclasses can override the data id lists, messages and each step.
 */
using System;
using System.Collections.Generic;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Entities
{
    public abstract class BaseActivity : AutoSetOnValidateMonoBehaviour, IActivity, IWithEnumAttributes
    {
        [ActivityEnum]
        [SerializeField]
        protected int _activityId;

        [SerializeField]
        [AutoSet]
        ConditionsContainer _conditionsToRun;

        [SerializeField]
        string _finishButton = "cmn.Cool";

        [SerializeField]
        string _finishMessage;
        [SerializeField]
        string _startButton = "cmn.Cool";
        [SerializeField]
        string _startMessage;

        public virtual ActivityKind ActivityKind => ActivityKind.Default;
        /// <summary>
        /// The default id lists passed to PhotonChatService when preparing a run each hold the
        /// single id 0.
        /// </summary>
        protected virtual List<int> ActivityServerDataIds { get; } = new() {0};
        protected virtual List<int> ActivitySessionDataIds { get; } = new() {0};
        /// <summary>
        /// Format arguments for the finish message; empty by default.
        /// </summary>
        protected virtual object[] FinishForFormat { get; } = Array.Empty<object>();
        protected long ActivityStartId => ActivityTimeUtil.GetActivityStartId(_activityId);
        protected float TimeFromStart => ActivityTimeUtil.GetTimeFromStart(_activityId);

        public int GetActivityId() => _activityId;

        protected virtual void OnEnable()
        {
            ActivitiesModel.RegisterActivity(this);
            ActivitiesModel.OnActivityStateChanged += ActivityStateChangedHandler;
            ActivityState activityState = ActivitiesModel.GetActivityState(_activityId);
            // Passing Sleeping as the old state means enabling never finishes a run; a Waking
            // state subscribes and checks the conditions at once through WakeUp.
            SleepOrWakeUp(ActivityState.Sleeping, activityState);
            // For these states the condition handler is subscribed without an immediate check;
            // Waking is left out because WakeUp has already subscribed.
            if (activityState == ActivityState.PreparingToRun || activityState == ActivityState.Running)
                _conditionsToRun.OnStateChanged += StartOrFinishGameRunning;
        }

        /// <summary>
        /// OnDisable removes the condition subscription made in WakeUp, so a disabled object no
        /// longer reacts to condition changes.
        /// </summary>
        protected virtual void OnDisable()
        {
            ActivitiesModel.UnregisterActivity(this);
            ActivitiesModel.OnActivityStateChanged -= ActivityStateChangedHandler;
            _conditionsToRun.OnStateChanged -= StartOrFinishGameRunning;
        }

        protected virtual string GetFinishMessage() => _finishMessage;
        protected virtual string GetStartMessage() => _startMessage;

        protected virtual void Sleep()
        {
            _conditionsToRun.OnStateChanged -= StartOrFinishGameRunning;
        }

        protected virtual void WakeUp()
        {
            _conditionsToRun.OnStateChanged += StartOrFinishGameRunning;
            // Checks at once so conditions already met start preparation without waiting for a
            // change.
            StartOrFinishGameRunning();
        }

        protected virtual void PrepareActivityRunning()
        {
            // Local data is reset first, then server data is requested, the model is told the run
            // is being prepared, and chat gets the server and session data id lists.
            ResetActivityData();
            RequestActivityDataFromServer();
            ActivitiesModel.PrepareActivityRunning(_activityId);
            PhotonChatService.HandleActivityPrepareRunning(_activityId, ActivityServerDataIds, ActivitySessionDataIds);
        }

        protected virtual void StartActivityRunning()
        {
            ActivitiesModel.StartActivityRunning(_activityId);
            // The cast selects the Message.ShowIfNotEmpty overload taking an Action.
            Message.ShowIfNotEmpty(GetStartMessage(), _startButton, (Action) null);
        }

        protected virtual void FinishActivityRunning()
        {
            ActivitiesModel.FinishActivityRunning(_activityId);
            PhotonChatService.HandleActivityFinish(_activityId);
            Message.ShowIfNotEmpty(GetFinishMessage(), _finishButton, FinishForFormat);
        }

        protected virtual void RequestActivityDataFromServer()
        {
            CommunicationSystem.RequestActivityUntilSuccess<UniversalServerActivityData>(_activityId, 0, 5f);
        }

        /// <summary>
        /// Lets subclasses ignore volatile data meant for another activity.
        /// </summary>
        protected bool IsSuitable<T>(T data) where T : VolatileActivityData
        {
            return data.ActivityId == _activityId;
        }
        
        void ResetActivityData()
        {
            ActivitiesModel.ResetDataFor(_activityId);
        }    

        void ActivityStateChangedHandler(int id, ActivityState oldState, ActivityState newState)
        {
            // The state event is shared by all activities, so other ids are ignored.
            if (_activityId != id)
                return;
            SleepOrWakeUp(oldState, newState);
        }
        
        void SleepOrWakeUp(ActivityState oldState, ActivityState newState)
        {
            // Only Sleeping and Waking are handled; other states change nothing here. Example:
            // Running to Sleeping finishes the run, then drops the condition subscription.
            switch (newState)
            {
                case ActivityState.Sleeping:
                    FinishGameRunningIfWas(oldState);
                    Sleep();
                    break;
                case ActivityState.Waking:
                    WakeUp();
                    break;
            }
        }
        
        void FinishGameRunningIfWas(ActivityState oldState)
        {
            if (oldState == ActivityState.Running)
                FinishActivityRunning();
        }

        void StartOrFinishGameRunning()
        {
            // The state is read fresh on each call. Waking with conditions met prepares a run,
            // Running with conditions failed finishes it, and any other pair, including
            // PreparingToRun, does nothing.
            ActivityState activityState = ActivitiesModel.GetActivityState(_activityId);
            bool areConditionsRespected = _conditionsToRun.AreRespected;

            switch (activityState)
            {
                case ActivityState.Waking:
                    if (areConditionsRespected)
                        PrepareActivityRunning();
                    break;
                case ActivityState.Running:
                    if (!areConditionsRespected)
                        FinishActivityRunning();
                    break;
            }
        }
    }
}
