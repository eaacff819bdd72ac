/*
 * When the activity starts running, passes the inspector-set sprite and colour lists, the activity
 * start id and the captain role to PollsModule.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public class FigureColorPollActivity : ActivityWithSettings<FigureColorSettings>
    {
        [SerializeField]
        private List<Sprite> _sprites;

        [SerializeField]
        private List<Color> _colors;

        [PlayerRoleEnum]
        [SerializeField]
        private int _playerRoleCaptain;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            PollsModule.HandleFigureColorStarted(new FigureColorPollData
            {
                Sprites = _sprites,
                Colors = _colors,
                ActivityStartId = ActivityStartId,
                PlayerRoleCaptain = _playerRoleCaptain
            });
        }
    }
}
