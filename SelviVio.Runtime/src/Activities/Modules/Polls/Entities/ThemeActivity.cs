/*
 * When the activity starts running, finds which role from _groups the current user has and maps it
 * to one of the configured themes. It then starts the theme with the settings title. A user with
 * none of those roles gets no theme.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public class ThemeActivity : ActivityWithSettings<ThemeSettings>
    {
        [PlayerRoleEnum]
        [SerializeField]
        private List<int> _groups;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            int? roleIndex = UsersModel.GetRoleFrom(UsersModel.CurrentUserId, _groups);
            if (roleIndex.HasValue)
            {
                // The role id's distance from _groups[0] plus IndexOffset picks the theme,
                // wrapping with %. Example: groups [10, 11, 12], role 11, offset 2 and 4 themes
                // give 2 + 11 - 10 = 3, so Themes[3]; role 12 gives 4 % 4 = 0, so Themes[0].
                int groupIndex = Settings.IndexOffset + roleIndex.Value - _groups[0];
                string theme = Settings.Themes[groupIndex % Settings.Themes.Length];

                PollsModule.StartTheme(new ThemeData { Title = Settings.Title, Theme = theme });
            }
        }
    }
}
