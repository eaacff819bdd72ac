/*
 * Shows another user's badges. Show(userId) stores the id, rebuilds the list from badge data
 * already held by UsersModel, and opens the panel. If the config defines full-badge items, it then
 * shows a progress indicator and asks Firebase for the full badge data. A reply is added only
 * while the panel is active and still showing the same user, and a failure simply hides the
 * progress indicator.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.OtherUser
{
    public class OtherUserTopSubview : BaseTopSubview, IUserIdProvider
    {
        /// <summary>
        /// Holds the badge item instances now in the container, so they can be released back to the
        /// pool before the next user is shown.
        /// </summary>
        private readonly List<BadgeInfoItem> _badgeInfoItems = new();

        [SerializeField] private BadgeInfoItem _badgeInfoPrefab;
        [SerializeField] private GameObject _gameObjectProgress;
        [SerializeField] private BaseLoadingHelper _loadingHelper;
        [SerializeField] private Transform _transformContainer;

        /// <summary>
        /// This is the user currently on screen. BadgeHandler compares it with each reply to drop
        /// answers meant for an earlier user.
        /// </summary>
        private int _userId;
        int IUserIdProvider.UserId => _userId;
        private static BadgesConfig BadgesConfig => ConfigModule.GetConfig<BadgesConfig>();

        public void Show(int userId)
        {
            _userId = userId;
            BadgeUtil.Set(_userId, _loadingHelper);
            
            // The cached badges are filled in before the panel opens, so it never appears with the
            // previous user's items.
            RecreateInfoItems(userId);
            
            Show();
            
            RequestBadgeFullIfNeed(userId);
        }

        private void BadgeHandler(BadgeFullData data)
        {
            // Stale replies are dropped: if user 5 is shown and then user 9, a late reply for 5
            // fails this check because _userId is 9.
            if (isActiveAndEnabled && data.UserId == _userId)
            {
                HideProgress();
                // The full items are appended after the cached ones already in _badgeInfoItems.
                BadgeUtil.AddItems(data, _badgeInfoPrefab, _transformContainer, _badgeInfoItems);
            }
        }

        private void HideProgress()
        {
            _gameObjectProgress.SetActive(false);
        }

        private void RecreateInfoItems(int userId)
        {
            var badgeData = UsersModel.GetBadge(userId);
            
            // Earlier items are released first, so items do not build up across repeated Show
            // calls.
            PoolPrefabs.ReleaseAndClear(_badgeInfoItems, _badgeInfoPrefab, _transformContainer);
            
            BadgeUtil.AddItems(badgeData, _badgeInfoPrefab, _transformContainer, _badgeInfoItems);
        }

        private void RequestBadgeFullIfNeed(int userId)
        {
            // With no full-badge items configured, no request is sent and the indicator is hidden
            // right away.
            if (BadgesConfig.ItemsBadgeFull.Length > 0)
                RequestBadgeFull(userId);
            else
                HideProgress();
        }
        
        private void RequestBadgeFull(int userId)
        {
            // Moving the indicator to the last sibling makes it draw over the other children of
            // its parent.
            _gameObjectProgress.transform.SetAsLastSibling();
            _gameObjectProgress.SetActive(true);

            FirebaseService.GetUser<BadgeFullData>(userId, 1, BadgeHandler, BadgeFailHandler);
        }

        private void BadgeFailHandler(FirebaseFail _)
        {
            HideProgress();
        }
    }
}
