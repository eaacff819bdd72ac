/*
 * Fills badge arrays from configured item lists. Init sizes ByteArray to the item count, with
 * every byte 0. It builds StringArray by placing the account's name, company or position wherever
 * an item's kind asks for it. Session badges use ItemsBadge and server badges use ItemsBadgeFull.
 * RandomizeOptions then picks random option bytes in place for items that use options.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using UnityEngine;

namespace SelviVio.Runtime.Core.Models.Users.Utils
{
    public static class BadgeDataUtil
    {
        /// <summary>
        /// Name, company and position used to seed StringArray.
        /// </summary>
        public readonly struct AccountInfo
        {
            public readonly string Name;
            public readonly string Company;
            public readonly string Position;

            public AccountInfo(string name, string company, string position)
            {
                Name = name;
                Company = company;
                Position = position;
            }
        }

        private static BadgesConfig Config => ConfigModule.GetConfig<BadgesConfig>();

        public static void Init(BadgeData data, AccountInfo info)
        {
            Init(data, Config.ItemsBadge, info);
        }

        public static void Init(BadgeFullData data, AccountInfo info)
        {
            Init(data, Config.ItemsBadgeFull, info);
        }
        
        public static void RandomizeOptions(BadgeData data)
        {
            RandomizeOptions(data.ByteArray, Config.ItemsBadge);
        }
        
        private static void Init(IBadgeArrays arrays, IReadOnlyList<BadgesConfig.Item> items, AccountInfo info)
        {
            arrays.ByteArray = new byte[items.Count];
            arrays.StringArray = InitStringArray(items, info);
        }

        /// <summary>
        /// Items of kinds other than Company, Name and Position get an empty string.
        /// </summary>
        private static string[] InitStringArray(IReadOnlyList<BadgesConfig.Item> items, AccountInfo info)
        {
            var values = new string[items.Count];
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                values[i] = item._kind switch
                {
                    BadgesConfig.ItemKind.Company => info.Company,
                    BadgesConfig.ItemKind.Name => info.Name,
                    BadgesConfig.ItemKind.Position => info.Position,
                    BadgesConfig.ItemKind.Default => string.Empty,
                    _ => string.Empty,
                };
            }
            return values;
        }

        /// <summary>
        /// Only the first min(byteArray count, items count) entries are visited, and items without
        /// options keep their byte. The value is drawn from optionsMin inclusive up to optionsMax
        /// exclusive. With 3 option ids and a required item that gives 1 to 3. Marking the last
        /// option as input narrows it to 1 to 2, and an optional item also allows 0.
        /// </summary>
        private static void RandomizeOptions(IList<byte> byteArray, IReadOnlyList<BadgesConfig.Item> items)
        {
            var count = Mathf.Min(byteArray.Count, items.Count);
            for (var i = 0; i < count; i++)
            {
                var item = items[i];
                if (item.UseOptions)
                {
                    var optionsCount = item._optionsIds.Length;
                    var optionsMin = item.IsRequired ? 1 : 0;
                    var optionsMax = (item._useInputForLastOption ? optionsCount - 1 : optionsCount) + 1;
                    var value = Random.Range(optionsMin, optionsMax);
                    byteArray[i] = (byte)value;
                }
            }
        }
    }
}
