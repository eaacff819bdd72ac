/*
 * Configures the badge form as pages of items, each item with a kind, text ids, a character limit,
 * optional colors and options, and flags. Flattened item arrays, the indices of info items and the
 * name item index are computed on first access and then cached in private fields. A config left
 * without a serialized value for _pagesBadge gets one default page with name, company and position
 * items.
 */
#region Using Directives

using System;
using System.Linq;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;

#endregion

namespace SelviVio.Runtime.Core.Models.Users.Configs
{
  [Serializable]
  public class BadgesConfig
  {
    public enum ItemKind
    {
      Default,
      Company,
      Name,
      Position,
      Private
    }

    public enum InitialsKind
    {
      Default,
      UseDots
    }

    [Serializable]
    public class Item
    {
      /// <summary>
      /// An item is required exactly when it has a nonempty _requiredTextId; the default name item
      /// is the only required item in PageDefault.
      /// </summary>
      public bool IsRequired => !string.IsNullOrEmpty(_requiredTextId);

      /// <summary>
      /// Reads the array length, so this assumes _colors is never null; the same holds for
      /// _optionsIds below.
      /// </summary>
      public bool UseColor => _colors.Length != 0;

      public bool UseOptions => _optionsIds.Length != 0;

      public ItemKind _kind;
      /// <summary>
      /// A new item allows 100 characters.
      /// </summary>
      public int _characterLimit = 100;
      public Color[] _colors = Array.Empty<Color>();
      public string[] _optionsIds = Array.Empty<string>();
      public string _requiredTextId = string.Empty;
      public string _textFormatId = string.Empty;
      public string _textId = string.Empty;
      public bool _useForInfo;
      public bool _useInputForLastOption;
    }

    [Serializable]
    public class Page
    {
      public Item[] _items = Array.Empty<Item>();
    }

    public InitialsKind _initialsKind = InitialsKind.UseDots;

    /// <summary>
    /// Cached on first access, and Array.IndexOf finds items by reference. With PageDefault the
    /// info items are company and position, so the result is {1, 2}.
    /// </summary>
    public int[] BadgeInfoIndices =>
    _badgeInfoIndices ??=
        ItemsBadge
       .Where(i => i._useForInfo)
       .Select(i => Array.IndexOf(ItemsBadge, i))
       .ToArray();

    /// <summary>
    /// Flattens the pages in order into one array and keeps it, so later changes to _pagesBadge do
    /// not show up here.
    /// </summary>
    public Item[] ItemsBadge => _itemsBadge ??= _pagesBadge.SelectMany(p => p._items).ToArray();

    public Item[] ItemsBadgeFull => _itemsBadgeFull ??= _pagesBadgeFull.SelectMany(p => p._items).ToArray();

    /// <summary>
    /// With no Name item, FindIndex returns -1, which is stored, so the search runs again on each
    /// call. With PageDefault the result is 0.
    /// </summary>
    public int NameItemIndex => _nameItemIndex >= 0 ? _nameItemIndex : _nameItemIndex = Array.FindIndex(ItemsBadge, i => i._kind == ItemKind.Name);

    /// <summary>
    /// Every config that keeps this default shares the same static Page instance.
    /// </summary>
    public Page[] _pagesBadge = { PageDefault };

    public Page[] _pagesBadgeFull = Array.Empty<Page>();

    private static readonly Page PageDefault = new()
    {
      _items = new Item[]
      {
        new()
        {
          _kind = ItemKind.Name,
          _requiredTextId = "cmn.RequiredName",
          _textId = "cmn.Name"
        },
        new()
        {
          _kind = ItemKind.Company,
          _textId = "cmn.Company",
          _useForInfo = true
        },
        new()
        {
          _kind = ItemKind.Position,
          _textId = "cmn.Position",
          _useForInfo = true
        }
      }
    };

    /// <summary>
    /// Null until BadgeInfoIndices is first read.
    /// </summary>
    private int[] _badgeInfoIndices;

    private Item[] _itemsBadge;

    private Item[] _itemsBadgeFull;

    /// <summary>
    /// -1 marks the index as not yet found.
    /// </summary>
    private int _nameItemIndex = -1;
  }

  public class BadgesConfigHolder : ConfigHolder<BadgesConfig>
  {
  }
}
