/*
 * Static store for talking games, holding card lists keyed by activity id and WhoAmI start and
 * stop events that are raised on request.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.DataHolders;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Model
{
public static class TalkingGamesModel
{
    /// <summary>
    /// Empty starting handlers let the dispatch methods raise these events with no subscribers.
    /// </summary>
    public static event Action OnWhoAmIStarted = static () => { };
    public static event Action OnWhoAmIStopped = static () => { };

    
    private static readonly Dictionary<int, List<TalkingCardData>> CardsById = new();
  
    
    public static List<TalkingCardData> GetCards(int activityId)
    {
      return CollectionsUtil.GetOrAddNew(activityId, CardsById);
    }

    public static void DispatchWhoAmIStarted()
    {
      OnWhoAmIStarted();
    }
  
    public static void DispatchWhoAmIStopped()
    {
      OnWhoAmIStopped();
    }
  
    public static void InitCards(int activityId, List<TalkingCardData> cards)
    {
      // Replaces any list already stored for the id.
      CardsById[activityId] = cards;
    }
}
}
