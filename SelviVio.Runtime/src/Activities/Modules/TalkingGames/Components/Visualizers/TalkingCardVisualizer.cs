/*
 * Shows the name of the talking-game card held by the user this component resolves. The view is
 * rebuilt on enable and whenever universal session data arrives for that user. The card objects
 * are switched on only when there is a card to show.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model;
using SelviVio.Runtime.Activities.Services.Rounds;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Visualizers
{
  
public class TalkingCardVisualizer : BaseActivityComponent
{
    [SerializeField] 
    private UserIdProviderData _userIdProvider = new();
    [SerializeField, AutoSet] 
    private GameObjectsActivator _activatorWhenCard;
    [SerializeField] 
    private BaseTextLocalizer _textName;
    
    
    private int UserId => UserIdProviderUtil.Provide(_userIdProvider, gameObject);
    
    
    private void OnEnable()
    {
      UsersModel.DataEvents.AddHandler<UniversalSessionUserData>(UserDataHandler);
      UpdateView();
    }

    private void OnDisable()
    {
      UsersModel.DataEvents.RemoveHandler<UniversalSessionUserData>(UserDataHandler);
    }

    private void UserDataHandler(UniversalSessionUserData data)
    {
      if (data.UserId == UserId)
      {
        UpdateView();
      }
    }
    
    private void UpdateView()
    {
      var userRound = RoundsService.GetUserRound(UserId);
      var isDuringRound = userRound.States.HasFlag(RoundStates.InProgress);
      var cards = TalkingGamesModel.GetCards(ActivityId);
      var cardIndices = UsersModel.GetUniversalSession(UserId).Data.IntArray;
      var isOtherUser = UserId != UsersModel.CurrentUserId;
      // The current user never sees a card on themselves. A card also needs a round in progress, a
      // non-empty card list for the activity and at least one index in the user's session data.
      var hasCard = isDuringRound && isOtherUser && cards.Count > 0 && cardIndices.Length > 0;
     
      if (hasCard)
      {
        // The first stored index wraps around the deck: index 7 with 5 cards picks card 2.
        var card = cards[cardIndices[0] % cards.Count];
        _textName.ChangeId(card._nameId);
      }
      
      _activatorWhenCard.PerformActivateDeactivate(hasCard);
    }
}
}
