/*
 * Base for talking-game activities. On the first run it gathers the card data from a container
 * object and registers the list with TalkingGamesModel under the activity id, where the card
 * visualizers read it.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.DataHolders;
using SelviVio.Runtime.Core.Models.Activities.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Entities
{
  
public abstract class BaseTalkingGameActivity<T> 
  : ActivityWithScoreboard<T> where T : BaseScoreboardSettings, new()
{
    [SerializeField]
    private GameObject _cardsContainer;

    private List<TalkingCardData> _cards;
    
    
    protected override void StartActivityRunning()
    {
      base.StartActivityRunning();

      EnsureCardsInitialized();
    }

    private void EnsureCardsInitialized()
    {
      // Cards are collected once per instance; later runs keep the cached list and skip
      // registering it again.
      if (_cards != null)
      {
        return;
      }

      _cards = DataHolderUtil.GetAllFrom<TalkingCardData>(_cardsContainer, false);
      TalkingGamesModel.InitCards(_activityId, _cards);
    }
}
}
