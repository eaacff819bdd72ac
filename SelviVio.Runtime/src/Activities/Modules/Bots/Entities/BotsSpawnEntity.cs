/*
 * While enabled, takes _numBots bots from the pool behind _botPrefab and gives each one a random
 * avatar. The avatar comes from a draft or a predefined set, chosen by ids or by a roles mask.
 * Each bot then starts on its seat by index or in a randomly picked zone. OnEnable must run its
 * steps in order: the kind goes into the settings before bots start, and the avatar lists are
 * built before customization reads them. OnDisable returns the bots to the pool and hands the
 * seats back.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Bots.Components;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Data;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations;
using SelviVio.Runtime.App.Systems.Gameplay.Components;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Bots.Entities
{
    public class BotsSpawnEntity : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField] private Bot _botPrefab;

        [SerializeField] private int _numBots;

        /// <summary>
        /// Decides which avatar list gets built and whether _ids or _playerRolesMask is the filter.
        /// </summary>
        [SerializeField] private BotsAvatar _botsAvatar = BotsAvatar.DraftRolesMask;

        [SerializeField] private List<int> _ids = new();
        [SerializeField] private long _playerRolesMask;

        [SerializeField] private BotsKind _botsKind = BotsKind.Stand;

        [SerializeField] private Transform _seatsParent;

        /// <summary>
        /// Seat bots take _seats[i] by index, so this list needs at least _numBots entries when the
        /// kind is Seat or SeatClapping.
        /// </summary>
        [SerializeField] private List<Seat> _seats = new();
        [SerializeField] private List<ZoneData> _zones = new();

        private readonly List<Bot> _bots = new();
        /// <summary>
        /// The same instance is passed to every bot spawned here, so any change to it reaches all
        /// of them.
        /// </summary>
        private readonly BotsSettings _botsSettings = new();

        private List<AvatarsAssetsData.DraftAvatarData> _draftAvatars;
        private List<AvatarsAssetsData.PredefinedAvatarData> _predefinedAvatars;

        private bool IsSeatBots => _botsKind == BotsKind.Seat || _botsKind == BotsKind.SeatClapping;

        private void OnEnable()
        {
            InitBotsSettings();
            UpdateAvatarsCollections();
            CreateBots();
            ChangeSeatsStateIfNeed(false);
        }

        private void OnDisable()
        {
            DestroyBots();
            ChangeSeatsStateIfNeed(true);
        }

        private void InitBotsSettings()
        {
            _botsSettings.BotsKind = _botsKind;
        }

        private void UpdateAvatarsCollections()
        {
            // The list that does not match the mode stays null. InitBotCustomization reads only
            // the list that matches.
            _draftAvatars = _botsAvatar switch
            {
                BotsAvatar.DraftIds => AvatarsModule.GetDraftAvatars(_ids).ToList(),
                BotsAvatar.DraftRolesMask => AvatarsModule.GetDraftAvatars(_playerRolesMask).ToList(),
                _ => null
            };

            _predefinedAvatars = _botsAvatar switch
            {
                BotsAvatar.PredefinedIds => AvatarsModule.GetPredefinedAvatars(_ids).ToList(),
                BotsAvatar.PredefinedRolesMask => AvatarsModule.GetPredefinedAvatars(_playerRolesMask).ToList(),
                _ => null
            };
        }

        private void CreateBots()
        {
            for (var i = 0; i < _numBots; i++)
            {
                var bot = _botPrefab.Get();
                // Customization runs before StartWith, so the visualization is set before the bot
                // is placed and animated.
                InitBotCustomization(bot);
                StartBot(bot, i);
                _bots.Add(bot);
            }
        }

        private void InitBotCustomization(Bot bot)
        {
            var isDraftAvatar = _botsAvatar is BotsAvatar.DraftIds or BotsAvatar.DraftRolesMask;
            if (isDraftAvatar)
            {
                var avatarSource = _draftAvatars.GetRandomFrom();
                AvatarsModule.SetVisualization(bot.AvatarVisualization, avatarSource);
            }
            else
            {
                var predefinedAvatar = _predefinedAvatars.GetRandomFrom();
                AvatarsModule.SetVisualization(bot.AvatarVisualization, predefinedAvatar);
            }

            bot.ApplyCustomization();
        }

        private void StartBot(Bot bot, int i)
        {
            if (IsSeatBots)
            {
                bot.StartWith(_botsSettings, _seats[i].GetSitPose());
            }
            else
            {
                // Each non-seat bot picks its own zone with a separate GetRandomFrom call.
                bot.StartWith(_botsSettings, _zones.GetRandomFrom());
            }
        }

        private void ChangeSeatsStateIfNeed(bool state)
        {
            // Read on both enable and disable, so seats are handed back according to whether the
            // user is sitting at that moment.
            var isCurrentUserSit = UsersModel.CurrentSitData.IsSit;

            if (IsSeatBots)
            {
                foreach (var seat in _seats)
                {
                    // On enable (state false) every seat is marked busy by a bot and changed to
                    // false. On disable (state true) seats are freed, and they switch on only if
                    // the current user is not sitting.
                    seat.IsBusyByBot = !state;
                    seat.ChangeState(state && !isCurrentUserSit);
                }
            }
        }

        private void DestroyBots()
        {
            // The list is also cleared, so the next OnEnable starts from an empty _bots.
            _bots.ReleaseAndClear(_botPrefab);
        }
    }
}
