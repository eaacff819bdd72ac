/*
 * Mirrors the snowballs' visibility and positions across the network through a Photon view. The
 * owner writes, for each snowball in list order, its main flag, its hit-effect flag and a
 * position. Remote copies read these back in the same order and glide their transforms toward the
 * received position every frame. Unbinding the view hides every snowball.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Services.PhotonPun.Components;
using Photon.Pun;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Components
{
  
public class SnowballPhotonObserver : BasePhotonObserver
{
    [Serializable]
    private class Snowball : Model.Data.BaseSnowball
    {
      private bool _isMainActive;
      private bool _isHitEffectActive;

      private Vector3 _position;
      
      private float _distance;

      
      private bool IsAnyActive => _isMainActive || _isHitEffectActive;

      
      public void Send(PhotonStream stream)
      {
        // The assignments also store the flags locally, so IsAnyActive on the next line uses this
        // frame's values.
        stream.SendNext(_isMainActive = _gameObject.activeSelf);
        stream.SendNext(_isHitEffectActive = _gameObjectHitEffect.activeSelf);
        // A zero vector is sent while nothing is visible, so each snowball keeps its three-value
        // layout and both sides stay aligned.
        stream.SendNext(IsAnyActive ? _transform.position : Vector3.zero);
      }

      public void Receive(PhotonStream stream)
      {
        _isMainActive = (bool)stream.ReceiveNext();
        _isHitEffectActive = (bool)stream.ReceiveNext();
        _position = (Vector3)stream.ReceiveNext();
        // The distance is taken once per packet, so ProcessFrame can cover it at a steady rate
        // until the next packet.
        _distance = Vector3.Distance(_transform.position, _position);
      }

      public void ProcessFrame(float timeFactor)
      {
        _gameObject.EnsureState(_isMainActive);
        _gameObjectHitEffect.EnsureState(_isHitEffectActive);

        if (IsAnyActive)
        {
          _transform.position = Vector3.MoveTowards(_transform.position, _position, _distance * timeFactor);
        }
      }
    }

    
    
    [SerializeField]
    private float _smoothingTime = 0.1f;
    
    [SerializeField] 
    private List<Snowball> _snowballs;
    

    protected override void ProcessSend(PhotonStream stream, PhotonMessageInfo info)
    {
      _snowballs.ForEach(s => s.Send(stream));
    }

    protected override void ProcessReceive(PhotonStream stream, PhotonMessageInfo info)
    {
      _snowballs.ForEach(s => s.Receive(stream));
    }

    protected override void ProcessFrame()
    {
      if (IsPhotonViewBind && !IsMine)
      {
        // Each frame moves distance × deltaTime / _smoothingTime, so a gap closes in about
        // _smoothingTime. With 0.1 s and a 0.02 s frame, 2 m is covered at 0.4 m per frame, in
        // five frames.
        var timeFactor = Time.deltaTime / _smoothingTime;
        
        _snowballs.ForEach(s => s.ProcessFrame(timeFactor));
      }
    }

    protected override void HandlePhotonViewUnbind()
    {
      _snowballs.ForEach(static s => s.Hide());
    }
}
}
