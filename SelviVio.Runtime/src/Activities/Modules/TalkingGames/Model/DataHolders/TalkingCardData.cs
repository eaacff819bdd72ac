/*
 * One talking-game card: a localization id for its name and optional prefabs. TalkingCardHolder
 * carries it as a DataHolder component.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Model.DataHolders
{
  
[Serializable]
public class TalkingCardData
{
    [SerializeField] 
    public string _nameId;
    [SerializeField] 
    public GameObject[] _prefabsOptional = Array.Empty<GameObject>();
}

public class TalkingCardHolder : DataHolder<TalkingCardData>
{
}
}
