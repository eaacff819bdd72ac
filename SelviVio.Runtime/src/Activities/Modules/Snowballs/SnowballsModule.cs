/*
 * Static relay between the throw button, the snowball simulation and the activity. The launcher
 * reports the start and finish of a charge, the simulation reports hits, and each call is
 * rebroadcast as an event. Start and finish also switch the local character's action state to
 * Custom0 and back to None before raising their event.
 */
using System;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.Core.Services.PhotonPun.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

namespace SelviVio.Runtime.Activities.Modules.Snowballs
{
public class SnowballsModule : BaseActivitiesModule<SnowballsModule>
{
    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check even when nothing
    /// has subscribed.
    /// </summary>
    public static event Action OnSnowballProgressStarted = static () => { };
    public static event Action OnSnowballProgressFinished = static () => { };
    public static event Action<OtherLocalCharacterEntity> OnHit = static _ => { };

    
    public static void ProcessProgressStarted()
    {
      CharacterModule.GetMyLocalCharacter()?.ChangeActionState(CharacterActionState.Custom0);
      
      OnSnowballProgressStarted();
    }

    public static void ProcessProgressFinished()
    {
      CharacterModule.GetMyLocalCharacter()?.ChangeActionState(CharacterActionState.None);

      OnSnowballProgressFinished(); 
    }

    public static void ProcessHit(OtherLocalCharacterEntity character)
    {
      OnHit(character);
    }
}
}
