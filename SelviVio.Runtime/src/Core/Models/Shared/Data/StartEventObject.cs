/*
 * Defines the serializable start-of-event payload and a ScriptableObject that stores one as an
 * editable asset. SharedModel.PrepareEventWith takes this payload and records the event id from
 * it.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion

namespace SelviVio.Runtime.Core.Models.Shared.Data
{
  /// <summary>
  /// Serializable, so Unity saves these public fields inside the asset and shows them in the
  /// inspector.
  /// </summary>
  [Serializable]
  public class StartEventData
  {
    public int _eventId;
    public int _eventVersion;
    public bool _isPrivateEvent;
    public int _userId;
    public long _userPlayerRolesMask;

    /// <summary>
    /// String fields start empty rather than null, so a new payload never has null text.
    /// </summary>
    public string _contentStepsAddress = string.Empty;
    public string _eventLocalizationNames = string.Empty;
    public string _userCompany = string.Empty;
    public string _userEmail = string.Empty;
    public string _userName = string.Empty;
    public string _userPhotoUrl = string.Empty;
    public string _userPosition = string.Empty;
  }

  /// <summary>
  /// Adds a menu entry that creates the asset under this default file name.
  /// </summary>
  [CreateAssetMenu(fileName = "StartEventObject.asset", menuName = "selviVio/StartEventObject")]
  public class StartEventObject : ScriptableObject
  {
    /// <summary>
    /// Holds the payload an asset provides to PrepareEventWith.
    /// </summary>
    public StartEventData _data;
  }
}
