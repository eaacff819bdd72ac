/*
 * Checks the enum model, which gives names to integer ids, partly from name containers placed in
 * the scene. AddContainer creates a game object with a container component and fills its names,
 * and the model's names and counts are read back after each change. Player roles join the constant
 * ids with the scene names. Room names come only from the scene container and are rebuilt when it
 * is destroyed and replaced. Activity states follow the activity ids named in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class EnumTests : NetworkTest
    {
        /// <summary>
        /// The names are added after AddComponent, and the tests read the model only after this
        /// returns.
        /// </summary>
        private static TContainer AddContainer<TContainer, TAttribute>(params string[] names)
            where TContainer : BaseEnumContainer<TAttribute> where TAttribute : BaseEnumAttribute
        {
            var container = NewObject(typeof(TContainer).Name).AddComponent<TContainer>();
            container.Names.AddRange(names);
            return container;
        }

        [Fact]
        public void PlayerRoleNames_NameEachRoleId_AndTheScenesNamesFollowThem()
        {
            // Takes every literal public static field of PlayerRoleIds, and each constant's name
            // must equal the model's name for its value.
            var ids = typeof(PlayerRoleIds).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral).ToList();
            ids.ForEach(f => Assert.Equal(f.Name, EnumModel.GetEnumName<PlayerRoleEnumAttribute>((int)f.GetValue(null))));
            Assert.Equal(16, EnumModel.GetEnumCount<PlayerRoleEnumAttribute>());

            AddContainer<PlayerRoleEnumContainer, PlayerRoleEnumAttribute>("Guest", "Host");

            // Two scene names raise the count from 16 to 18 and come after the constants, so Guest
            // gets id 16.
            Assert.Equal(18, EnumModel.GetEnumCount<PlayerRoleEnumAttribute>());
            Assert.Equal(new[] { "Without Role", "SanctionsAdmin" }, EnumModel.GetEnumNames<PlayerRoleEnumAttribute>().Take(2));
            Assert.Equal("Guest", EnumModel.GetEnumName<PlayerRoleEnumAttribute>(16));
        }

        [Fact]
        public void RoomNames_ComeFromTheContainerInTheScene_AndAreBuiltAgainWhenItIsReplaced()
        {
            var first = AddContainer<RoomEnumContainer, RoomEnumAttribute>("Hall", "Stage");
            Assert.Equal(new[] { "Hall", "Stage" }, EnumModel.GetEnumNames<RoomEnumAttribute>());

            // With its only container destroyed, the room names are empty and index 0 throws
            // ArgumentOutOfRangeException.
            UnityEngine.Object.DestroyImmediate(first.gameObject);
            Assert.Empty(EnumModel.GetEnumNames<RoomEnumAttribute>());
            Assert.Throws<ArgumentOutOfRangeException>(() => EnumModel.GetEnumName<RoomEnumAttribute>(0));

            AddContainer<RoomEnumContainer, RoomEnumAttribute>("Lobby");
            Assert.Equal("Lobby", EnumModel.GetEnumName<RoomEnumAttribute>(0));
        }

        [Fact]
        public void ActivitiesStates_CoverTheActivityIdsNamedInTheScene_WakingListedSleepersAndPuttingTheRestToSleep()
        {
            AddContainer<ActivityEnumContainer, ActivityEnumAttribute>("Poll", "Quiz", "Timer");
            // An empty states list is handled first so all three named activities start from the
            // same state before 1 and 3 are started running.
            ActivitiesModel.HandleActivitiesStates(new ActivitiesData());
            ActivitiesModel.StartActivityRunning(1);
            ActivitiesModel.StartActivityRunning(3);
            var changes = new List<(int, ActivityState, ActivityState)>();
            Action<int, ActivityState, ActivityState> onChanged = (i, from, to) => changes.Add((i, from, to));
            ActivitiesModel.OnActivityStateChanged += onChanged;
            Later(() => ActivitiesModel.OnActivityStateChanged -= onChanged);

            // Only activity 0 is listed as non-sleeping, so sleeping 0 wakes and running 1 goes to
            // sleep. Activity 3 stays running and activity 2 stays asleep, and neither raises a
            // change.
            ActivitiesModel.HandleActivitiesStates(new ActivitiesData { NonSleepingActivities = { new ActivityData { ActivityId = 0 } } });

            Assert.Equal(new[] { (0, ActivityState.Sleeping, ActivityState.Waking), (1, ActivityState.Running, ActivityState.Sleeping) }, changes);
            Assert.Equal(ActivityState.Running, ActivitiesModel.GetActivityState(3));
        }
    }
}
