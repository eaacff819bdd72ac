/*
 * Turns presses on this UI element into timed snowball throws, with a circular charge indicator
 * and a recharge fill. The pointer handlers only set a touch flag. Update runs a three-state
 * machine (Waiting, then Progress, then Charging, then Waiting again) and times every state from
 * the moment Progress began. Entering and leaving Progress call SnowballsModule, whose events
 * drive the snowball simulation.
 */
using System;
using PrinoNo.UILib.Runtime.Components.Graphics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Components
{
  
public class SnowballLauncher : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    private enum State
    {
      Waiting,
      Progress,
      Charging
    }
    
    
    private const float ProgressDuration = 1.5f;
    private const float AutoThrowMinDuration = 1.3f;
    private const float RechargingDelay = 1.5f;
    private const float RechargingDuration = 1f;
    
    
    [SerializeField] 
    private BaseCircleGraphic _circleProgress;
    [SerializeField] 
    private Image _imageRecharging;

    
    private State _state;
    /// <summary>
    /// Set by pointer down and cleared by pointer up or by the pointer leaving the element, so
    /// dragging off counts as letting go.
    /// </summary>
    private bool _isTouched;
    private float _progressStartTime;


    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
      _isTouched = true;
    }
    
    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
      _isTouched = false;
    }
    
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
     _isTouched = false;
    }

    
    private void OnEnable()
    {
      _state = State.Waiting;
      _isTouched = false;
      _circleProgress.AngleFill = 0;
      _imageRecharging.fillAmount = 1;
    }

    private void Update()
    {
      var timeFromProgressStarted = Time.time - _progressStartTime;
      
      switch (_state)
      {
        case State.Waiting:
          ProcessWaiting();
          break;
        case State.Progress:
          ProcessProgress(timeFromProgressStarted);
          break;
        case State.Charging:
          ProcessCharging(timeFromProgressStarted);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void ProcessProgress(float timeFromProgressStarted)
    {
      var factor = Mathf.Clamp01(timeFromProgressStarted / ProgressDuration);
      
      _circleProgress.AngleFill = factor * 360;

      // Progress ends at full charge (1.5 s) or on a release after more than 1.3 s. A release
      // earlier than that keeps charging until 1.5 s, so every started press reaches this finish.
      if (factor >= 1 || (!_isTouched && timeFromProgressStarted > AutoThrowMinDuration))
      {
        _circleProgress.AngleFill = 0;
        _imageRecharging.fillAmount = 0;
        _state = State.Charging;

        SnowballsModule.ProcessProgressFinished();
      }
    }
    
    private void ProcessWaiting()
    {
      if (_isTouched)
      {
        _state = State.Progress;
        _progressStartTime = Time.time;
        
        SnowballsModule.ProcessProgressStarted();
      }
    }

    private void ProcessCharging(float progressTime)
    {
      // Time still counts from the progress start, not from the throw. The fill stays at 0 until
      // 1.5 s after the press began, reads 0.5 at 2.0 s and reaches 1 at 2.5 s, and only then can
      // Waiting accept a new press.
      var factor = Mathf.InverseLerp(RechargingDelay, RechargingDelay + RechargingDuration, progressTime);

      _imageRecharging.fillAmount = factor;

      if (factor >= 1)
      {
        _state = State.Waiting;
      }
    }
}
}
