/*
 * Input for the figure-colour poll: the option sprites and colours, the activity start id and the
 * captain role.
 */
using System.Collections.Generic;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common
{
    public class FigureColorPollData
    {
        public List<Sprite> Sprites { get; set; }
        public List<Color> Colors { get; set; }
        public long ActivityStartId { get; set; }
        public int PlayerRoleCaptain { get; set; }
    }
}
