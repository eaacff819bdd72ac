/*
 * Simulates the local player's snowballs. A snowball is held at the character's right hand while a
 * throw charges, flies along a gravity arc once released, and is tested against other characters
 * until it hits or sinks below the thrower's height. Progress events from SnowballsModule pick and
 * start a snowball, or launch the ones already in hand. Nothing moves until a coroutine finds an
 * Animator under this object's parent and its right-hand bone. Both are static, so every instance
 * shares the first rig found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Modules.Navigation;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Entities
{
  
public class SnowballsEntity : MonoBehaviour
{
    [Serializable]
    private class Snowball : Model.Data.BaseSnowball
    {
      public enum State
      {
        Waiting,
        Preparing,
        InHand,
        Fly,
        Hit
      }
      
      
      /// <summary>
      /// Preparing becomes InHand after MinFlyDelay of charge, and InHand flies on its own after
      /// MaxFlyDelay. The same window scales throw strength in GoFly.
      /// </summary>
      private const float MinFlyDelay = 1f;
      private const float MaxFlyDelay = 1.5f;
      private const float ThrowStrengthMain = 8f;
      private const float ThrowStrengthUp = 4.3f;
      private const float Gravity = 9f;
      private const float HitTestingRadiusMain = 1.8f;
      private const float HitTestingRadiusSide = 0.35f;
      private const float MaxHitTime = 2f;
      
      
      public State CurrentState { get; private set; }


      private float _progressStartTime;
      private float _flyStartTime;
      private float _hitStartTime;
      /// <summary>
      /// Time since StartPreparing, refreshed at the top of every ProcessFrame whatever the state.
      /// </summary>
      private float _progressTime;
      /// <summary>
      /// The character's world height at throw time; falling to it counts as a miss.
      /// </summary>
      private float _missWorldY;
      private Vector3 _flySpeed;


      public void StartPreparing()
      {
        CurrentState = State.Preparing;
        _progressStartTime = Time.time;
      }

      public void GoWaiting()
      {
        CurrentState = State.Waiting;
        Hide();
      }

      public void GoFly()
      {
        // Strength is full halfway through the 1–1.5 s window. At 1.1 s, InverseLerp gives 0.2,
        // doubled to 0.4; from 1.25 s on the result is 1. _progressTime is the value from the
        // latest ProcessFrame.
        var strengthFactor = Mathf.Clamp01(Mathf.InverseLerp(MinFlyDelay, MaxFlyDelay, _progressTime) * 2);
        var characterForward = NavigationModule.TransformCharacter.forward;
        
        _missWorldY = NavigationModule.TransformCharacter.position.y;
        // For example, 0.4 × (8 × forward + 4.3 × up) at partial strength.
        _flySpeed = strengthFactor * (ThrowStrengthMain * characterForward + Vector3.up  * ThrowStrengthUp);

        _flyStartTime = Time.time;
        CurrentState = State.Fly;
      }
      
      public void ProcessFrame()
      {
        _progressTime = Time.time - _progressStartTime;
        
        switch (CurrentState)
        {
          case State.Preparing:
            ProcessPreparing();
            break;
          case State.InHand:
            ProcessInHand();
            break;
          case State.Fly:
            ProcessFly();
            break;
          case State.Hit:
            ProcessHit();
            break;
          case State.Waiting:
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
      
      
      private void ProcessPreparing()
      {
        ProcessHandPosition();
        TakeInHandIfNeed();
      }

      private void ProcessInHand()
      {
        ProcessHandPosition();
        GoFlyIfNeed();
      }
      
      private void ProcessFly()
      {
        var processTime = Time.time - _flyStartTime;
        // The upward velocity drops by Gravity per second of flight and is applied per frame.
        // After 0.5 s a full-strength throw rises at 4.3 − 4.5 = −0.2, so it has started to fall.
        var position = _transform.position + (_flySpeed - processTime * Gravity * Vector3.up) * Time.deltaTime;

        _transform.position = position;

        if (position.y <= _missWorldY)
        {
          GoWaiting();
          return;
        }
 
        var intersectedCharacter = CharacterModule.GetIntersectedCharacterIfExist(position, HitTestingRadiusMain, HitTestingRadiusSide);
        
        if (intersectedCharacter != null)
        {
          _gameObject.SetActive(false);
          _gameObjectHitEffect.SetActive(true);
          
          // The hit effect stays visible until ProcessHit returns the snowball to Waiting after
          // MaxHitTime.
          SnowballsModule.ProcessHit(intersectedCharacter);
          
          _hitStartTime = Time.time;
          CurrentState = State.Hit;
        }
      }

      private void ProcessHit()
      {
        if (Time.time > _hitStartTime + MaxHitTime)
        {
          GoWaiting();
        }
      }

      private void ProcessHandPosition()
      {
        // Needs TransformRightHand, which is null for a rig without a humanoid right hand.
        if (TransformRightHand == null)
        {
          return;
        }
        
        _transform.position = TransformRightHand.position;
      }

      private void TakeInHandIfNeed()
      {
        if (_progressTime > MinFlyDelay)
        {
          CurrentState = State.InHand;
          _gameObject.SetActive(true);
        }
      }
  
      private void GoFlyIfNeed()
      {
        if (_progressTime > MaxFlyDelay)
        {
          GoFly();
        }
      }
    }
    
    
    private const float WaitForAnimatorInterval = 1;
    
            
    [SerializeField] 
    private List<Snowball> _snowballs;

    
    private static Animator Animator { get; set; }
    private static Transform TransformRightHand { get; set; }

    
    private void OnEnable()
    {
      AddHandlers();
      
      StartCoroutine(WaitForAnimatorRoutine());
    }
    
    private void Update()
    {
      if (Animator != null)
      {
        foreach (var snowball in _snowballs)
        {
          snowball.ProcessFrame();        
        }
      }
    }

    private void OnDisable()
    {
      RemoveHandlers();
      
      // Hides every snowball and returns it to Waiting, so a later enable starts clean.
      ResetSnowballs();
    }
    
    
    private void AddHandlers()
    {
      SnowballsModule.OnSnowballProgressStarted += SnowballProgressStartedHandler;
      SnowballsModule.OnSnowballProgressFinished += SnowballProgressFinishedHandler;
    }
    
    private void RemoveHandlers()
    {
      SnowballsModule.OnSnowballProgressStarted -= SnowballProgressStartedHandler;
      SnowballsModule.OnSnowballProgressFinished -= SnowballProgressFinishedHandler;
    }

    private void ResetSnowballs()
    {
      _snowballs.ForEach(static s => s.GoWaiting());
    }
    
    
    private void SnowballProgressStartedHandler()
    {
      // Takes the first idle snowball. If all are busy, the first in the list is restarted,
      // cutting off whatever it was doing, so the list needs at least one entry.
      var snowball = _snowballs.Find(static s => s.CurrentState == Snowball.State.Waiting)
                     ?? _snowballs[0];
      
      snowball.StartPreparing();
    }
    
    private void SnowballProgressFinishedHandler()
    {
      // On release, snowballs still Preparing (charged 1 s or less) are dropped without a throw,
      // and those InHand are launched.
      _snowballs.FindAll(static s => s.CurrentState == Snowball.State.Preparing)
        .ForEach(static s => s.GoWaiting());
      
      _snowballs.FindAll(static s => s.CurrentState == Snowball.State.InHand)
        .ForEach(static s => s.GoFly());
    }

    private IEnumerator WaitForAnimatorRoutine()
    {
      // Retries once a second, waiting before each lookup, and takes the first Animator in the
      // parent's hierarchy.
      while (Animator == null)
      {
        yield return CoroutinesUtil.GetWaitForSeconds(WaitForAnimatorInterval);
        
        Animator = transform.parent.GetComponentInChildren<Animator>();
      }

      // Runs again on every enable; once the static Animator is set, the loop is skipped and only
      // the hand bone is looked up.
      TransformRightHand = Animator.GetBoneTransform(HumanBodyBones.RightHand);
    }
}
}
