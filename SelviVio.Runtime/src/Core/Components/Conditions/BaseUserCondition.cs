/*
 * Base for conditions about one user. UserId is resolved on every access from the serialized
 * provider data and this component's GameObject, and is never cached.
 */
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Utils;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Conditions
{
    public abstract class BaseUserCondition : BaseCondition
    {
        [SerializeField] private UserIdProviderData _userIdProvider = new UserIdProviderData();

        protected int UserId => UserIdProviderUtil.Provide(_userIdProvider, gameObject);
    }
}
