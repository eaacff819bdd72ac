/*
 * Bot avatar updated every frame through PlayerLoopModule while its component is enabled. One of
 * the StartWith overloads must run before the first update, because ProcessUpdate reads
 * BotsSettings. SeatClapping bots only switch their first feature object on and off on a periodic
 * schedule. Other bots wait until _actionFinishTime, then start a weighted random timed action.
 * Stand bots instead walk or run to a random spot in their zone and start an action when they
 * arrive. The animator's player state is updated at each change.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Data;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations;
using SelviVio.Runtime.App.Constants;
using SelviVio.Runtime.App.Modules.Character.Components.Common.Features;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Object = UnityEngine.Object;

namespace SelviVio.Runtime.Activities.Modules.Bots.Components
{
    public class Bot : AutoSetOnValidateMonoBehaviour, IUpdateLooped
    {
        /// <summary>
        /// This is a squared distance, so a value of 1 means a bot counts as arrived within 1 unit
        /// of its target.
        /// </summary>
        private const float MaxNearTargetSqr = 1f;

        /// <summary>
        /// BotsSpawnEntity fills this through AvatarsModule.SetVisualization before it calls
        /// ApplyCustomization.
        /// </summary>
        public AvatarVisualizationData AvatarVisualization { get; } = new();

        [SerializeField]
        [AutoSet]
        private AvatarVisualizer _avatarVisualizer;

        [SerializeField]
        [AutoSet]
        private Transform _transform;

        /// <summary>
        /// Clapping uses element 0. Action index 2 turns on a random element. InitFeatures gives a
        /// duration to the elements that carry AutoDeactivateFeature.
        /// </summary>
        [SerializeField]
        private List<GameObject> _gameObjectsFeatures = new();

        /// <summary>
        /// Once Time.time passes this value, an idle bot picks its next step. The zone start sets
        /// it to float.MinValue so the first update acts at once.
        /// </summary>
        private float _actionFinishTime;

        /// <summary>
        /// A random value from 0 to ClapSpread, fixed at the seat start, so that bots begin their
        /// clap cycles at different phases.
        /// </summary>
        private float _clapTimeOffset;
        private float _createTime;

        private Vector3 _currentPosition;
        private float _currentSpeed;

        private bool _isMovingNow;

        private Vector3 _targetPosition;
        private ZoneData _zone;

        private BotsSettings BotsSettings { get; set; }

        void IUpdateLooped.ProcessUpdate()
        {
            if (BotsSettings.BotsKind == BotsKind.SeatClapping)
            {
                ProcessClapping();
            }
            else
            {
                ProcessDefault();
            }
        }

        public void ApplyCustomization()
        {
            _avatarVisualizer.UpdateVisualization(AvatarVisualization, AvatarsModule.AssetsProvider);
        }

        /// <summary>
        /// The seat start sets no zone and leaves _actionFinishTime unset. Seat bots are never
        /// Stand and never move, so they never call GetRandomPosition.
        /// </summary>
        public void StartWith(BotsSettings settings, Pose sitPose)
        {
            BotsSettings = settings;

            _clapTimeOffset = Random.value * BotsSettings.ClapSpread;
            _createTime = Time.time;

            _isMovingNow = false;

            _currentPosition = sitPose.position;
            _transform.SetPositionAndRotation(_currentPosition, sitPose.rotation);
            _avatarVisualizer.UpdateBillboardState(1);

            InitFeatures();

            UpdateAnimator(CharacterState.SittingA);
        }

        public void StartWith(BotsSettings settings, ZoneData zone)
        {
            BotsSettings = settings;
            _zone = zone;

            _actionFinishTime = float.MinValue;

            _isMovingNow = false;

            _currentPosition = GetRandomPosition();
            _transform.SetPositionAndRotation(_currentPosition, _zone.Rotation);
            _avatarVisualizer.UpdateBillboardState(0);

            InitFeatures();

            UpdateAnimator(CharacterState.Idle);
        }

        /// <summary>
        /// Random.Range on ints excludes its upper bound, so the +1 lets DancingE be picked. The
        /// result is any enum value from DancingA to DancingE.
        /// </summary>
        private static CharacterState GetRandomDance()
        {
            return (CharacterState)Random.Range((int)CharacterState.DancingA, (int)CharacterState.DancingE + 1);
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }

        private void InitFeatures()
        {
            // Durations[2] is also the length of action index 2, the action that turns on a
            // feature, so the automatic switch-off lines up with that action.
            var activeDuration = BotsSettings.Durations[2];
            foreach (var feature in _gameObjectsFeatures.Select(go => go.GetComponent<AutoDeactivateFeature>()).Where(f => f != null))
            {
                feature.SetDuration(activeDuration);
                feature.gameObject.SetActive(false);
            }
        }

        private void ProcessClapping()
        {
            // Example: with ClapPeriod 4, ClapDuration 1 and offset 0.5, elapsed 4.7 gives
            // (4.7-0.5)%4 = 0.2, which is under 1, so the feature is on. Before the offset has
            // passed, C# % returns a negative number, so the feature is on then as well.
            var isActive = (Time.time - _createTime - _clapTimeOffset) % BotsSettings.ClapPeriod < BotsSettings.ClapDuration;

            var feature = _gameObjectsFeatures[0];

            if (isActive)
            {
                // SetActive is called only when the state differs, so the active state does not
                // change on every frame.
                if (!feature.activeSelf)
                {
                    feature.SetActive(true);
                }
            }
            else
            {
                if (feature.activeSelf)
                {
                    feature.SetActive(false);
                }
            }
        }

        private void ProcessDefault()
        {
            if (_isMovingNow)
            {
                ProcessMoving();
            }
            else
            {
                if (Time.time > _actionFinishTime)
                {
                    StartMovingOrAction();
                }
            }
        }

        private void ProcessMoving()
        {
            // The arrival check runs before moving, so a bot that spawns within 1 unit of its
            // target starts its action on the next update.
            if (IsNearTarget())
            {
                StartAction();
            }
            else
            {
                Move();
            }
        }

        private bool IsNearTarget()
        {
            var sqr = (_currentPosition - _targetPosition).sqrMagnitude;
            return sqr <= MaxNearTargetSqr;
        }

        private void Move()
        {
            var step = _currentSpeed * Time.deltaTime;
            // MoveTowards stops at the target instead of overshooting, even when the step is
            // longer than the remaining distance.
            _currentPosition = Vector3.MoveTowards(_currentPosition, _targetPosition, step);
            _transform.position = _currentPosition;
        }

        private void StartMovingOrAction()
        {
            switch (BotsSettings.BotsKind)
            {
                case BotsKind.Stand:
                    StartMoving();
                    break;

                default:
                    StartAction();
                    break;
            }
        }

        private void StartMoving()
        {
            _gameObjectsFeatures.SetState(false);

            // The speed is drawn once per trip. A value at or above SpeedRunning plays Running; a
            // lower value plays Walking.
            _currentSpeed = Random.Range(BotsSettings.SpeedMin, BotsSettings.SpeedMax);

            _isMovingNow = true;
            _targetPosition = GetRandomPosition();

            _transform.forward = (_targetPosition - _currentPosition).normalized;

            var state = _currentSpeed >= BotsSettings.SpeedRunning
                ? CharacterState.Running
                : CharacterState.Walking;
            UpdateAnimator(state);
        }

        private void StartAction()
        {
            // The drawn index picks both the duration and the action: 0 dances, 2 idles and turns
            // on one random feature, and any other index idles. Seat bots always sit, whatever the
            // index.
            var index = RandomUtil.GetRandomIndex(BotsSettings.Probabilities);
            var duration = BotsSettings.Durations[index];

            var state = BotsSettings.BotsKind == BotsKind.Seat
                ? CharacterState.SittingA
                : index switch
                {
                    0 => GetRandomDance(),
                    1 => CharacterState.Idle,
                    _ => CharacterState.Idle
                };

            if (index == 2)
            {
                _gameObjectsFeatures.GetRandomFrom().SetActive(true);
            }

            UpdateAnimator(state);

            // The next step is chosen only after this duration has passed.
            _actionFinishTime = Time.time + duration;
            _isMovingNow = false;
        }

        private void UpdateAnimator(CharacterState state)
        {
            _avatarVisualizer.UpdateAnimatorValue(AnimatorId.PlayerStateId, (int)state);
        }

        /// <summary>
        /// For each axis, a raw value in [min, max] is divided by the extent on its own side,
        /// raised to PositionsPower, and scaled back. Example with min -2, max 4 and power 2: raw 2
        /// gives 4·0.5² = 1, and raw -1 gives -2·0.5² = -0.5. A power above 1 pulls points toward
        /// PositionsCenter. The result is then mapped through ZoneUtil.GetPosition for the bot's
        /// zone.
        /// </summary>
        private Vector3 GetRandomPosition()
        {
            var pc = BotsSettings.PositionsCenter;
            var center = new Vector3(pc[0], pc[1], pc[2]);
            for (var i = 0; i < 3; i++)
            {
                var max = BotsSettings.PositionsExtentsMax[i];
                var min = BotsSettings.PositionsExtentsMin[i];

                var rawValue = Random.Range(min, max);

                var dp = rawValue < 0 ? min : max;

                // An extent of 0 on the chosen side gives 0 here, which avoids dividing by zero.
                var baseV = dp == 0 ? 0 : rawValue / dp;

                var value = dp * Mathf.Pow(baseV, BotsSettings.PositionsPower);

                center[i] += value;
            }

            return ZoneUtil.GetPosition(_zone, center);
        }
    }
}
