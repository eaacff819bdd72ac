using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using TMPro;
using UnityEngine;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// An activities admin's steps in the admin panel's activity lists, and the player's character walking to a place.
    /// </summary>
    public static class ActivitiesDriver
    {
        /// <summary>
        /// Enters the game as an activities admin with the given roles too, and opens the activities list of the kind.
        /// </summary>
        public static void EnterAsAdmin(string list, params int[] roles)
        {
            EnterGame(Roles(roles.Prepend(PlayerRoleIds.ActivitiesAdmin).ToArray()));
            Press(KeyCode.O);
            Click("buttonActivities" + list);
        }

        public static void ClickItem(string activity, string button)
        {
            var item = Object.FindObjectsOfType<ActivityItem>().Single(i => i.transform.Find("textName").GetComponent<TMP_Text>().text == activity);
            Start.Program.Click(item.transform.Find(button).gameObject);
            Wait(1f);
        }

        /// <summary>
        /// Types into the fields of the activity's settings panel, sends them and closes the panel.
        /// </summary>
        public static void SendSettings(string activity, string panel, params (string field, string text)[] fields)
        {
            ClickItem(activity, "buttonSettings");
            foreach (var (field, text) in fields) Type(panel + "/" + field, text);
            Click(panel + "/buttonSend");
            Click(panel + "/buttonBackground");
        }

        public static void WalkTo(Transform place)
        {
            CharacterModule.TeleportMe(new ZoneData { _transform = place, _parts = new List<PartData> { new PartData { _size = Vector3.zero } } });
            Wait(0.5f);
        }
    }
}
