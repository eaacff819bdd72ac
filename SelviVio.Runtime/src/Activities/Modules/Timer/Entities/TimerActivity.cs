/*
 * Timer activity whose start and finish messages are taken directly from its settings.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Timer.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Timer.Entities
{
  
public class TimerActivity : ActivityWithSettings<TimerSettings>
{
    protected override string GetFinishMessage() =>
      Settings.FinishMessage ;

    protected override string GetStartMessage() => 
      Settings.StartMessage ;
}
}
