/*
 * Base for avatar items whose preview shows their own _parts list instead of the shared preview
 * list. It adds a helper that flattens the parts of many items for combined previews such as
 * BodyGroup.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Model.Data;
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public abstract class BaseAvatarItem<TData> : BaseItem<TData> where TData : AvatarsAssetsData.BaseAvatarItemData, new()
    {
        [HideInInspector] public bool _overrideColorings;

        protected override List<PartData> Parts => _parts;
        
        /// <summary>
        /// Concatenates each item's parts lazily, in item order. For example, items with 2 and 1
        /// parts yield 3 parts.
        /// </summary>
        public static IEnumerable<PartData> GetParts<T>(IEnumerable<T> items) where T: BaseAvatarItem<TData>
        {
            return items.SelectMany(i => i._parts);
        }
        
        public BillboardAtlasIdsReference _atlasReference = new();
        
        public List<PartData> _parts = new () { new PartData() };
        
        public override void ProcessPreview()
        {
            base.ProcessPreview();
        }
    }

}
