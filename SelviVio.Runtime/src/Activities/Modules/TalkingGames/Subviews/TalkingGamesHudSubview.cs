/*
 * HUD container that shows the WhoAmI panel while that game runs. It wires the panel's Show and
 * Hide to TalkingGamesModel's events for as long as the HUD is enabled.
 */
using SelviVio.Runtime.Activities.Modules.TalkingGames.Entities;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Subviews.WhoAmI;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Subviews
{
  
public class TalkingGamesHudSubview : BaseHudSubview
{
    [SerializeField] 
    private WhoAmISubview _whoAmISubview;
    
    protected override void OnEnable()
    {
      base.OnEnable();
          
      // _whoAmISubview must be assigned before enable, since the method groups are bound to that
      // instance here.
      TalkingGamesModel.OnWhoAmIStarted += _whoAmISubview.Show;
      TalkingGamesModel.OnWhoAmIStopped += _whoAmISubview.Hide;
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      
      TalkingGamesModel.OnWhoAmIStarted -= _whoAmISubview.Show;
      TalkingGamesModel.OnWhoAmIStopped -= _whoAmISubview.Hide;
    }
}
}
