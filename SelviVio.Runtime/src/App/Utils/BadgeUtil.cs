/*
 * Fills badge UI for a user from config items and the user's badge data. The public AddItems
 * overloads choose the item list for short or full badges. The private AddItems skips Private
 * items, and AddItemIfNeed takes a pooled BadgeInfoItem only for fields that hold data. The Set
 * overloads write the name, info and option texts, and start badge photo loads unless the user is
 * under a BadgePhoto sanction. The item, byte and string lists are parallel, so one index
 * addresses the same badge field in all three.
 */
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Loading.Components;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.App.Utils
{
    public static class BadgeUtil
    {
        /// <summary>
        /// Read from ConfigModule on every access; nothing is cached here.
        /// </summary>
        private static BadgesConfig Config => ConfigModule.GetConfig<BadgesConfig>();

        /// <summary>
        /// index must be valid in all three lists. A field adds an item only when its string is
        /// non-empty or its byte is above zero: byte 0 with string "x" adds one, and byte 0 with
        /// null adds none.
        /// </summary>
        public static void AddItemIfNeed(int index, IReadOnlyList<BadgesConfig.Item> itemsData, IReadOnlyList<byte> byteArray,
          IReadOnlyList<string> stringArray, BadgeInfoItem prefab, Transform container, ICollection<BadgeInfoItem> infoItems)
        {
            var itemData = itemsData[index];
            var byteValue = byteArray[index];
            var stringValue = stringArray[index];

            if (stringValue?.Length > 0 || byteValue > 0)
            {
                var infoItem = PoolPrefabs.Get(prefab, container);
                infoItem.Init(itemData, stringValue, byteValue);

                infoItems.Add(infoItem);
            }
        }

        public static void AddItems(BadgeData data, BadgeInfoItem prefab, Transform container, List<BadgeInfoItem> infoItems)
        {
            AddItems(Config.ItemsBadge, data.ByteArray, data.StringArray, prefab, container, infoItems);
        }

        public static void AddItems(BadgeFullData data, BadgeInfoItem prefab, Transform container, List<BadgeInfoItem> infoItems)
        {
            AddItems(Config.ItemsBadgeFull, data.ByteArray, data.StringArray, prefab, container, infoItems);
        }

        /// <summary>
        /// Wraps optionIndex around the colour array: with three colours, option 3 gets colour 0
        /// and option 4 gets colour 1.
        /// </summary>
        public static Color GetColor(BadgesConfig.Item itemData, int optionIndex)
        {
            return itemData._colors[optionIndex % itemData._colors.Length];
        }

        /// <summary>
        /// Null texts are skipped, and every helper is hidden.
        /// </summary>
        public static void Reset(TMP_Text textName, TMP_Text textInfo, params BaseLoadingHelper[] helpers)
        {
            SetIfExist(textName, string.Empty);
            SetIfExist(textInfo, string.Empty);

            foreach (var helper in helpers)
            {
                helper.SetVisibility(false);
            }
        }

        /// <summary>
        /// Uses the same data filter as AddItemIfNeed but re-initialises an existing item. A field
        /// with no data leaves the item's previous content in place.
        /// </summary>
        public static void Set(BadgeInfoItem item, int index, IReadOnlyList<BadgesConfig.Item> itemsData, IReadOnlyList<byte> byteArray,
          IReadOnlyList<string> stringArray)
        {
            var itemData = itemsData[index];
            var byteValue = byteArray[index];
            var stringValue = stringArray[index];

            if (stringValue?.Length > 0 || byteValue > 0)
            {
                item.Init(itemData, stringValue, byteValue);
            }
        }

        public static void Set(BaseTextLocalizer text, BadgesConfig.Item itemData, int optionIndex, string stringValue)
        {
            var itemId = stringValue;

            if (itemData.UseOptions)
            {
                var options = itemData._optionsIds;
                // Typed input is kept only for the last option, and only when the config allows
                // it. With three options, index 2 plus typed text keeps that text; index 1, or
                // index 2 with empty text, switches to that option's id and its localized string.
                var useInput = itemData._useInputForLastOption && optionIndex == (options.Length - 1);

                if (!useInput || string.IsNullOrEmpty(stringValue))
                {
                    itemId = options[optionIndex];
                    stringValue = LocalizationModule.GetLocalizationFor(itemId);
                }
            }

            // With a format id, the final string is passed as its argument. Without one, the item
            // id becomes the localization id, which for kept input is the typed text itself.
            if (itemData._textFormatId?.Length > 0)
            {
                text.ChangeId(itemData._textFormatId, stringValue);
            }
            else
            {
                text.ChangeId(itemId);
            }
        }

        public static void Set(int userId, BaseLoadingHelper loadingHelper)
        {
            Set(UsersModel.GetBadge(userId), loadingHelper);
        }

        /// <summary>
        /// Every helper gets the same badge, so each of them loads the same photo.
        /// </summary>
        public static void Set(int userId, TMP_Text textName, TMP_Text textInfo, bool useInitials, params BaseLoadingHelper[] helpers)
        {
            var badge = UsersModel.GetBadge(userId);
            var username = useInitials ? UsersModel.GetNameInitials(userId) : UsersModel.GetName(userId);

            SetIfExist(textName, username);
            SetIfExist(textInfo, UsersModel.GetBadgeInfo(userId));

            foreach (var helper in helpers)
            {
                Set(badge, helper);
            }
        }

        /// <summary>
        /// Index i must line up with byteArray and stringArray, so both must be at least as long as
        /// itemsData.
        /// </summary>
        private static void AddItems(IReadOnlyList<BadgesConfig.Item> itemsData, IReadOnlyList<byte> byteArray, IReadOnlyList<string> stringArray,
          BadgeInfoItem prefab, Transform container, ICollection<BadgeInfoItem> infoItems)
        {
            for (var i = 0; i < itemsData.Count; i++)
            {
                if (itemsData[i]._kind != BadgesConfig.ItemKind.Private)
                {
                    AddItemIfNeed(i, itemsData, byteArray, stringArray, prefab, container, infoItems);
                }
            }
        }

        private static void Set(BadgeData badge, BaseLoadingHelper loadingHelper)
        {
            // Hidden first. Under a BadgePhoto sanction no load starts and the helper stays
            // hidden.
            loadingHelper.SetVisibility(false);

            var badgePhotoIsUnderSanctions = UsersModel.IsUnderSanctions(badge.UserId, SanctionKinds.BadgePhoto);

            if (!badgePhotoIsUnderSanctions)
            {
                Set(badge.PhotoUrl, loadingHelper);
            }
        }

        private static void Set(string photoUrl, BaseLoadingHelper loadingHelper)
        {
            loadingHelper.Load(photoUrl, TextureFeatures.None);
        }

        /// <summary>
        /// Treats the text fields as optional: a null or destroyed text is skipped silently.
        /// </summary>
        private static void SetIfExist(TMP_Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }
    }
}
