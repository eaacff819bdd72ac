/*
 * A scoreboard activity that, while running, adds one visual point for each snowball hit reported
 * by SnowballsModule.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Modules.Snowballs.Model.Data;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;

namespace SelviVio.Runtime.Activities.Modules.Snowballs.Entities
{
public class SnowballsActivity : ActivityWithScoreboard<SnowballsSettings>
{
    protected override void StartActivityRunning()
    {
      base.StartActivityRunning();

      SnowballsModule.OnHit += HitHandler;
    }
    
    protected override void FinishActivityRunning()
    {
      base.FinishActivityRunning();

      // Returns the local character to no action state in case the activity ends while a throw is
      // charging and SnowballsModule still has it in Custom0.
      var myCharacter = CharacterModule.GetMyLocalCharacter();
      myCharacter?.ChangeActionState(CharacterActionState.None);
      
      SnowballsModule.OnHit -= HitHandler;
    }

    private void HitHandler(OtherLocalCharacterEntity character)
    {
      ScoreboardModel.AddVisualScore(_activityId, 1, 0);
    }
}
}
