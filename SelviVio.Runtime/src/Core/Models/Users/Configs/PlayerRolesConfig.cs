/*
 * Declares a serializable config of player role id lists plus its holder type, which implements
 * IWithEnumAttributes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

#endregion

namespace SelviVio.Runtime.Core.Models.Users.Configs
{
  [Serializable]
  public class PlayerRolesConfig
  {
    /// <summary>
    /// Starts with role ids 10 and 11; the attribute marks the list for enum-attribute handling.
    /// </summary>
    [PlayerRoleEnum]
    [SerializeField]
    public List<int> _globalVoiceRoleIds = new() { 10, 11 };

    /// <summary>
    /// Starts with role id 10 only, also in the voice list above.
    /// </summary>
    [PlayerRoleEnum]
    [SerializeField]
    public List<int> _globalNetworkRoleIds = new() { 10 };
  }

  public class PlayerRolesConfigHolder : ConfigHolder<PlayerRolesConfig>, IWithEnumAttributes
  {
  }
}
