/*
 * Shows one figure per player in the configured role groups. Each figure is built from the first
 * two ints of the player's stored answer, used as indices into the sprite and color lists, and is
 * labelled with the name of the player's role from those groups. The previous figures go back to
 * the pool before each rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.FigureColor
{
    public class FigureColorVisualizerItem : BasePollVisualizerItem<FigureColorPollActivity, FigureColorSettings>, IWithEnumAttributes
    {
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private FigureColorItem _itemPrefab;
        [PlayerRoleEnum]
        [SerializeField] private List<int> _groups;
        [SerializeField] private List<Sprite> _sprites;
        [SerializeField] private List<Color> _colors;

        private readonly List<FigureColorItem> _items = new List<FigureColorItem>();

        protected override void UpdateView()
        {
            var data = GetSuitableUserDataCollectionFor(_groups);
            PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _transformItemsContainer);

            foreach (var playerData in data)
            {
                var values = playerData.Data.IntArray;

                // Players with no answer or fewer than two values are skipped, and values past the
                // second are ignored.
                if (values == null || values.Count() < 2)
                {
                    continue;
                }

                int indexSprite = values[0];
                int indexColor = values[1];

                // Out-of-range indices, such as sprite 5 with four sprites, drop that player
                // instead of throwing.
                if (indexSprite < 0 || indexSprite >= _sprites.Count || indexColor < 0 || indexColor >= _colors.Count)
                {
                    continue;
                }

                var sprite = _sprites[indexSprite];
                var color = _colors[indexColor];
                int? role = UsersModel.GetRoleFrom(playerData.UserId, _groups);
                // A player with no role among the groups gets an empty label.
                var roleName = role.HasValue ? EnumModel.GetEnumName<PlayerRoleEnumAttribute>(role.Value) : string.Empty;

                var item = PoolPrefabs.Get(_itemPrefab, _transformItemsContainer, false);
                item.Set(sprite, color, roleName);
                _items.Add(item);
            }
        }
    }
}
