/*
 * Runs the WhoAmI game. Besides the scoreboard and card setup from its base, it announces start
 * and stop through TalkingGamesModel, whose events show and hide the WhoAmI HUD panel.
 */
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.Data.Settings;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Entities
{
public class WhoAmIActivity : BaseTalkingGameActivity<WhoAmISettings>
{
    protected override void StartActivityRunning()
    {
      base.StartActivityRunning();
      
      AddHandlers();

      // Dispatched after base.StartActivityRunning, so the card list is registered before
      // listeners react.
      TalkingGamesModel.DispatchWhoAmIStarted();
    }

    protected override void FinishActivityRunning()
    {
      base.FinishActivityRunning();
      
      RemoveHandlers();
      
      TalkingGamesModel.DispatchWhoAmIStopped();
    }
    
    private void AddHandlers()
    {
    }

    private void RemoveHandlers()
    {
    }
}
}
