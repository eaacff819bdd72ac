/*
 * Moves one paintball bullet along a path rebuilt from a StrikeVolatileData, and reports its hits
 * only when the local user fired it. OnEnable caches the transform and joins the player loop, then
 * Init sets the flight data and start time. Each ProcessUpdate moves the bullet while it is Active
 * and ends the flight once MaxFlyDuration has passed. On the shooter's client, each movement step
 * is tested against characters first and then against obstacles. A hit is sent out through
 * BulletsModel and switches the bullet to PrepareFinish, which hides its renderers and stops
 * movement, while Finish hands the bullet back through the onFinish callback.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Models;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers {
    public class Bullet : BaseActivityComponent<PaintballSettings>, IUpdateLooped {
        /// <summary>
        /// Seconds over which the drawn start point blends from the local spawn point to the shared
        /// StartPosition.
        /// </summary>
        private const float SmoothTime = 1f;
        
        [SerializeField] private List<Renderer> _renderers = new List<Renderer>();
        [SerializeField] private AudioSource _audioSource = null;
        private StrikeVolatileData _data = null;
        private bool _isMine = false;
        /// <summary>
        /// No-op default, so ChangeState can invoke it even before Init has run.
        /// </summary>
        private Action<Bullet> _onFinish = _ => { };
        private Vector3 _spawnPosition = default;
        /// <summary>
        /// Taken from Time.realtimeSinceStartup, so the flight clock ignores Time.timeScale.
        /// </summary>
        private float _startTime;
        private State _state = State.Active;
        private Transform _transform = null;
        
        public void Init(StrikeVolatileData data, Vector3 spawnPosition, Action<Bullet> onFinish) {
            _data = data;
            _spawnPosition = spawnPosition;
            _onFinish = onFinish;

            // Only the client whose user sent the strike runs hit tests, so each hit is reported
            // by that one client.
            _isMine = _data.SenderUserId == UsersModel.CurrentUserId;
            _startTime = Time.realtimeSinceStartup;
            
            // _transform is assigned in OnEnable, so the component must have been enabled before
            // Init is called.
            _transform.position = spawnPosition;

            _audioSource.Play();
            
            ChangeState(State.Active);
        }

        /// <summary>
        /// Elapsed time is measured from Init on every frame, so the position is computed outright
        /// rather than added up step by step. The expiry check runs in every state, which lets a
        /// bullet in PrepareFinish still reach Finish.
        /// </summary>
        void IUpdateLooped.ProcessUpdate() {
            float time = Time.realtimeSinceStartup - _startTime;

            if (_state == State.Active) {
                Move(time);
            }
            
            FinishIfNeed(time);
        }

        private void OnEnable() {
            _transform = transform;
            
            PlayerLoopModule.Add(this);
        }

        private void OnDisable() {
            PlayerLoopModule.Remove(this);
        }

        private enum State {
            Active,
            PrepareFinish,
            Finish
        }

        private void ChangeState(State state) {
            _state = state;

            // Finish leaves renderer visibility as it is and only hands the bullet to the
            // callback. Active shows the renderers and PrepareFinish hides them.
            if (_state == State.Finish) {
                _onFinish.Invoke(this);
            }
            else {
                bool enable = _state == State.Active;
                foreach (Renderer renderer in _renderers) {
                    renderer.enabled = enable;
                }
            }
        }

        /// <summary>
        /// The segment from the previous position to the new one is the path that gets hit-tested,
        /// so a target lying between two frames' positions is still found.
        /// </summary>
        private void Move(float time) {
            Vector3 position = _transform.position;
            Vector3 newPosition = CalculatePosition(time);

            Vector3 dif = newPosition - position;
            Vector3 direction = dif.normalized;
            float distance = dif.magnitude;

            _transform.position = newPosition;
            _transform.forward = direction;
            
            HandlePositionIfMine(position, direction, distance);
        }

        private Vector3 CalculatePosition(float time) {
            // Vector3.Lerp clamps alpha at 1, so once SmoothTime has passed the base point stays
            // at StartPosition. Example: at time 1 s with StartSpeed (0,0,20), FallDelay 0.5,
            // FallMultiplier 0.5 and gravity (0,-9.81,0), start is (0,0,20) and fall is
            // 0.5*0.5/2*0.5*-9.81, about -0.61 in y, both added to StartPosition.
            float alpha = time / SmoothTime;
            Vector3 startPosition = Vector3.Lerp(_spawnPosition, (Vector3)_data.StartPosition, alpha);
            
            // Gravity acts only after FallDelay. Before that fallTime is 0 and the path is a
            // straight line.
            float fallTime = Mathf.Max(0, time - _data.FallDelay);
        
            Vector3 start = time * (Vector3)_data.StartSpeed;
            Vector3 fall = fallTime * fallTime / 2 * _data.FallMultiplier * Physics.gravity;
            
            return startPosition + start + fall;
        }

        private void HandlePositionIfMine(Vector3 origin, Vector3 direction, float distance) {
            if (_isMine) {
                HandlePosition(origin, direction, distance);
            }
        }

        private void HandlePosition(Vector3 origin, Vector3 direction, float distance) {
            // A character hit takes priority. The obstacle raycast runs only when no character
            // crosses the segment, and it uses the first mask in Layers.Activities.
            OtherLocalCharacterEntity other = CharacterModule.GetIntersectedCharacterIfExist(origin, direction, distance, out Vector3 point);
            if (other != null) {
                HandleOther(other, point);
            }
            else {
                LayerMask layer = Layers.Activities[0];
                if (Physics.Raycast(origin, direction, out RaycastHit hit, distance, layer)) {
                    HandleObstacle(hit);
                }
            }
        }

        private void HandleOther(BaseLocalCharacterEntity other, Vector3 point) {
            BulletsModel.DispatchHitPlayer(CreateOtherPlayerData(other, point));
            // Movement and hit tests stop here, but the bullet object stays until MaxFlyDuration
            // triggers Finish.
            ChangeState(State.PrepareFinish);
        }

        private void HandleObstacle(RaycastHit hit) {
            BulletsModel.DispatchObstacle(CreateObstacleData(hit));
            ChangeState(State.PrepareFinish);
        }
        
        private void FinishIfNeed(float time) {
            // This is the only call that moves the bullet to Finish, judged against time since
            // Init.
            if (time > _data.MaxFlyDuration) {
                ChangeState(State.Finish);
            }
        }
        
        /// <summary>
        /// The hit point is stored as an offset from the hit character's Position. Both user names
        /// are filled in so the notice can be shown without a lookup.
        /// </summary>
        private HitPlayerVolatileData CreateOtherPlayerData(BaseLocalCharacterEntity other, Vector3 point) {
            int otherId = other.UserId;
            return new HitPlayerVolatileData {
                SenderUserId = UsersModel.CurrentUserId,
                ActivityId = ActivityId,
                PositionRelativeToPlayer = (Vector3SerializedData)(point - other.Position),
                OtherId = otherId,
                SenderName = UsersModel.CurrentName,
                OtherName = UsersModel.GetName(otherId)
            };
        }
        
        private ObstacleVolatileData CreateObstacleData(RaycastHit hit) {
            Vector3 position = hit.point;
            // LookRotation of the surface normal points the pose's forward axis out of the hit
            // surface.
            Quaternion rotation = Quaternion.LookRotation(hit.normal);
            
            return new ObstacleVolatileData {
                SenderUserId = UsersModel.CurrentUserId,
                ActivityId = ActivityId,
                Pose = (PoseSerializedData)new Pose(position, rotation),
                SenderName = UsersModel.CurrentName
            };
        }
    }
}
