/*
 * Displays a running activity's remaining time and an optional caption from the timer settings. A
 * coroutine started on each enable refreshes the time text.
 */
using System.Collections;
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Timer.Model.Data;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Timer.Components
{
  
public class TimerVisualizerItem 
  : BaseActivityComponent<TimerSettings>
{
    private const float TimerIntervalInSeconds = 0.5F;

    [SerializeField] 
    private TMP_Text _textTime;
    [SerializeField] 
    private TextProLocalizer _textRunningCaption;
  
    private void OnEnable()
    {
      ResetTexts();
      UpdateRunningCaption();
      StartTimerTick();
    }

    private void ResetTexts()
    {
      _textRunningCaption.ResetText();
      _textTime.text = string.Empty;
    }


    private void UpdateRunningCaption()
    {
      // An empty RunningMessage leaves the caption as ResetText left it.
      if (!string.IsNullOrEmpty(Settings.RunningMessage))
      {
        _textRunningCaption.ChangeId(Settings.RunningMessage);
      }
    }

    private void StartTimerTick()
    {
      StartCoroutine(TimerTickRoutine());
    }

    private IEnumerator TimerTickRoutine()
    {
      while (true)
      {
        var timeFromStart = (int)ActivityTimeUtil.GetTimeFromStart(ActivityId);
        // Elapsed time is truncated before the subtraction, and the result is floored at 0.
        // Duration 300 with 125.8 elapsed shows 175, and the display holds at zero after the end.
        var timeToFinish = Mathf.Max(0, Settings.Duration - timeFromStart);
     
        _textTime.text = StringUtil.GetTimeMmSs(timeToFinish);

        // The realtime wait ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(TimerIntervalInSeconds);
      }
    }
}
}
