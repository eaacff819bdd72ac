/*
 * Base for items that carry serialized TData, whose avatar prefab drives the preview. Static
 * helpers pick a shared avatar from a list of items and drop items built for a different avatar.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public abstract class BaseItem<TData> : BaseWithPreview where TData : AvatarsAssetsData.BaseItemData, new()
    {
        [HideInInspector] public TData _data = new();

        protected override AvatarHolder PreviewAvatar => _data._avatarPrefab;

        /// <summary>
        /// Returns the first non-null prefab, or null when the list is empty or every prefab is
        /// null.
        /// </summary>
        protected static AvatarHolder GetAvatar<T>(IEnumerable<T> items) where T: BaseItem<TData>
        {
            return items.Select(i => i._data._avatarPrefab)
                .FirstOrDefault(a => a != null);
        }

        /// <summary>
        /// Null entries are kept, and wasDirty is only ever set, never cleared. For example,
        /// prefabs A and B checked against avatar A remove B and set wasDirty to true.
        /// </summary>
        protected static void RemoveNonCompatible<T>(List<T> items, AvatarHolder avatar, ref bool wasDirty) where T: BaseItem<TData>
        {
            if (items.RemoveAll(i => i != null && i._data._avatarPrefab != avatar) > 0)
                wasDirty = true;
        }
    }
}
