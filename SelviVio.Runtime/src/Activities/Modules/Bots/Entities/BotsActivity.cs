/*
 * Spawns pooled bot instances when the activity starts and returns them to the pool when it
 * finishes, with every choice taken from BotsSettings. Start refreshes the zones, loads the draft
 * or predefined avatar list, picks seats, creates and starts the bots, then marks the picked seats
 * as held by bots. All of these random choices run between RandomUtil.StartSeed and StopSeed with
 * Settings.RandomSeed. Seat kinds place bot i on seat i of the shuffled selection; other kinds
 * start each bot in a random zone. Finish releases the bots and frees the same seats, since the
 * selection is rebuilt only at start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Bots.Components;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Data;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations;
using SelviVio.Runtime.App.Systems.Gameplay.Components;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data.AvatarsAssetsData;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Bots.Entities {
    public class BotsActivity : ActivityWithSettings<BotsSettings> {
        // Properties

        private Int32[] AvatarsIds => Settings.AvatarsIds;

        private BotsAvatar BotsAvatar => Settings.BotsAvatar;

        private BotsKind BotsKind => Settings.BotsKind;
        private Int16 NumBots => Settings.NumBots;

        /// <summary>
        /// PrefabIndex must lie within the bounds of _prefabsBots, or the array indexing throws;
        /// the same prefab is the key for both PoolPrefabs.Get and ReleaseAndClear.
        /// </summary>
        private Bot PrefabBot => _prefabsBots[Settings.PrefabIndex];

        public override ActivityKind ActivityKind => ActivityKind.Bots;

        private Int64 RolesMask => Settings.RolesMask;

        /// <summary>
        /// Only the two draft modes take the draft path; every other BotsAvatar value, including
        /// out-of-range bytes, goes through the predefined path.
        /// </summary>
        private Boolean UseDraft => BotsAvatar == BotsAvatar.DraftIds || BotsAvatar == BotsAvatar.DraftRolesMask;
        
        /// <summary>
        /// Seat and SeatClapping bots sit on seats; any other kind starts in a zone.
        /// </summary>
        private Boolean UseSeats => BotsKind == BotsKind.Seat || BotsKind == BotsKind.SeatClapping;
        
        // Fields

        [SerializeField]
        private Bot[] _prefabsBots = Array.Empty<Bot>();
        
        [SerializeField]
        private List<Seat> _seatsAll = new List<Seat>();
        
        [SerializeField]
        private Transform _seatsParent;
        
        [SerializeField]
        private List<ZoneData> _zones = new List<ZoneData>();
        
        /// <summary>
        /// Bots taken from the pool in the current run, kept so that FinishActivityRunning can
        /// release them.
        /// </summary>
        private readonly List<Bot> _bots = new List<Bot>();
        
        /// <summary>
        /// Seats picked for this run, a shuffled and truncated copy of _seatsAll; index i matches
        /// the bot created in loop step i.
        /// </summary>
        private readonly List<Seat> _seats = new List<Seat>();
        
        private readonly List<DraftAvatarData> _draftAvatars = new List<DraftAvatarData>();
        
        private readonly List<PredefinedAvatarData> _predefinedAvatars = new List<PredefinedAvatarData>();
        
        // Methods

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        protected override void StartActivityRunning() {
            base.StartActivityRunning();
            // The zone, avatar, seat and bot choices below run while this seed is active, and
            // StopSeed ends it once setup is done.
            RandomUtil.StartSeed(Settings.RandomSeed);
            PrepareZones();
            UpdateAvatarsCollections();
            UpdateSeats();
            CreateBots();
            // Runs after CreateBots so that only the seats actually picked are flagged as busy and
            // disabled.
            ChangeSeatsState(false);
            RandomUtil.StopSeed();
        }

        protected override void FinishActivityRunning() {
            base.FinishActivityRunning();
            DestroyBots();
            // _seats still holds the selection made at start, so the same seats are given back.
            ChangeSeatsState(true);
        }

        private void PrepareZones() {
            foreach (ZoneData zone in _zones) {
                ZoneUtil.MarkAsNeedUpdateValues(zone);
            }
        }
        
        private void UpdateAvatarsCollections() {
            if (UseDraft) {
                UpdateDraftAvatars();
            }
            else {
                UpdatePredefinedAvatars();
            }
        }

        private void UpdateDraftAvatars() {
            // Any BotsAvatar value not matched here yields an empty list.
            IEnumerable<DraftAvatarData> avatars = BotsAvatar switch {
                BotsAvatar.DraftIds => AvatarsModule.GetDraftAvatars(AvatarsIds),
                BotsAvatar.DraftRolesMask => AvatarsModule.GetDraftAvatars(RolesMask),
                _ => Array.Empty<DraftAvatarData>()
            };
            _draftAvatars.ReplaceWith(avatars);
        }

        private void UpdatePredefinedAvatars() {
            IEnumerable<PredefinedAvatarData> avatars = BotsAvatar switch {
                BotsAvatar.PredefinedIds => AvatarsModule.GetPredefinedAvatars(AvatarsIds),
                BotsAvatar.PredefinedRolesMask => AvatarsModule.GetPredefinedAvatars(RolesMask),
                _ => Array.Empty<PredefinedAvatarData>()
            };
            _predefinedAvatars.ReplaceWith(avatars);
        }

        private void UpdateSeats() {
            // Cleared first so that non-seat kinds end up with no seats and ChangeSeatsState
            // touches nothing.
            _seats.Clear();
            
            if (UseSeats) {
                _seats.ReplaceWith(_seatsAll);
                _seats.Randomize();
                
                // Example: 40 seats and NumBots 100 keep all 40; NumBots 10 keeps the first 10
                // after the shuffle and removes 30. A negative NumBots would make RemoveRange
                // throw.
                Int32 number = Mathf.Min(NumBots, _seats.Count);
                _seats.RemoveRange(number, _seats.Count - number);
            }
        }
        
        private void CreateBots() {
            // In seat mode the bot count can be lower than NumBots when there are too few seats,
            // for example 40 bots for 40 seats.
            Int32 count = UseSeats ? _seats.Count : NumBots;

            for (Int32 i = 0; i < count; i++) {
                Bot bot = PoolPrefabs.Get(PrefabBot, null);
                InitCustomization(bot);
                // The loop index is passed so that bot i takes seat i.
                StartBot(bot, i);
                _bots.Add(bot);
            }
        }
        
        private void DestroyBots() {
            _bots.ReleaseAndClear(PrefabBot, null);
        }
        
        [SuppressMessage("ReSharper", "ConvertIfToOrExpression")]
        private void InitCustomization(Bot bot) {
            if (UseDraft) {
                DraftAvatarData avatar = _draftAvatars.GetRandomFrom();
                AvatarsModule.SetVisualization(bot.AvatarVisualization, avatar);
            }
            else {
                PredefinedAvatarData avatar = _predefinedAvatars.GetRandomFrom();
                AvatarsModule.SetVisualization(bot.AvatarVisualization, avatar);
            }

            bot.ApplyCustomization();
        }

        private void StartBot(Bot bot, Int32 index) {
            if (UseSeats) {
                // Each seated bot starts at its own seat's sit pose.
                bot.StartWith(Settings, _seats[index].GetSitPose());
            }
            else {
                // Each bot draws its zone on its own, so several bots can share a zone.
                ZoneData zone = _zones.GetRandomFrom();
                bot.StartWith(Settings, zone);
            }
        }
        
        private void ChangeSeatsState(Boolean state) {
            // The user's sit state is read once, and it blocks re-enabling seats while the user is
            // sitting.
            Boolean currentlySit = UsersModel.CurrentSitData.IsSit;

            foreach (Seat seat in _seats) {
                seat.IsBusyByBot = !state;
                // Example: at finish (state true) while the user sits, each seat is no longer busy
                // by a bot but ChangeState gets false; at start every picked seat gets false.
                seat.ChangeState(state && !currentlySit);
            }
        }
    }
}
