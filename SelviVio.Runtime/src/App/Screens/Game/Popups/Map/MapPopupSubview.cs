/*
 * Shows a location map in a popup and reports the chosen location id to the caller before hiding.
 * MapConfig decides between a plain map texture with items generated from NavigationModule
 * locations, or a pooled custom map prefab whose own MapItem children are used. The map is set up
 * on enable, the items and you-are-here marker one frame later, and both are released on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Screens.Game.Popups.Map.Components;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Configs;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.App.Screens.Game.Popups.Map
{
    public class MapPopupSubview : BasePopupSubview
    {
        /// <summary>
        /// Static, so all instances share these lists; MapItems holds generated items until
        /// release, and MapItemsCustom is refilled on each custom init.
        /// </summary>
        private static readonly List<MapItem> MapItems = new List<MapItem>();
        private static readonly List<MapItem> MapItemsCustom = new List<MapItem>();

        [SerializeField] private RectTransform _containerItems;
        [SerializeField] private RectTransform _containerMap;
        [SerializeField] private MapItem _itemPrefab;
        [SerializeField] private RawImageFitter _rawImageFitter;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private GameObject _tipYouHere;
        [SerializeField] private Transform _transformYouHere;

        private Action<int> _onSelected;

        private GameObject _customMapInstance;
        /// <summary>
        /// Kept so the instance can be released to the pool under the prefab it came from.
        /// </summary>
        private GameObject _customMapPrefab;

        private static MapConfig MapConfig => ConfigModule.GetConfig<MapConfig>();

        /// <summary>
        /// Each call replaces the previous selection callback.
        /// </summary>
        public void Show(Action<int> onSelected)
        {
            _onSelected = onSelected;
            Show();
        }

        protected override void Awake()
        {
            base.Awake();
            _itemPrefab.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateMap();
            this.CallNextFrame(UpdateMapContent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ReleaseMap();
            ReleaseMapContent();
        }

        private static string GetLocalized(LocationData data)
        {
            return LocalizationModule.GetLocalizationFor(data._nameOnMapLocalizationId);
        }

        private void UpdateMap()
        {
            // The generated-items container is hidden in custom mode, where items live inside the
            // custom map instance.
            _containerItems.gameObject.SetActive(!MapConfig.UseCustom);

            if (MapConfig.UseCustom)
            {
                _customMapPrefab = MapConfig._customMapPrefab;
                _customMapInstance = PoolPrefabs.Get(_customMapPrefab, _containerMap, false);
            }
            else
            {
                _rawImageFitter.SetTexture(NavigationModule.GetMapTexture());
            }
        }

        private void UpdateMapContent()
        {
            UpdateMapItems();
            UpdateYouHere();
        }

        private void UpdateMapItems()
        {
            if (MapConfig.UseCustom)
            {
                InitMapItemsCustom();
            }
            else
            {
                CreateMapItems();
            }
        }

        private void InitMapItemsCustom()
        {
            MapItemsCustom.Clear();
            // Only active MapItem components under the custom map are collected, and their ids
            // stay as serialized.
            _customMapInstance.GetComponentsInChildren(false, MapItemsCustom);

            foreach (MapItem item in MapItemsCustom)
            {
                item.InitWith(_scrollRect, MapItemHandler);
            }
        }

        private void CreateMapItems()
        {
            // Sorted by localized name; because each InitWith appends its scroll button as the
            // last child of the scroll content, the scroll list follows this order, while map
            // buttons are placed by position.
            foreach (LocationData data in NavigationModule.GetLocationsForMap().OrderBy(GetLocalized))
            {
                Vector2 position = NavigationModule.GetNormalizedOnMap(data);
                MapItem itemInstance = PoolPrefabs.Get(_itemPrefab, _containerItems, true); 
                itemInstance.InitWith(data, _scrollRect, MapItemHandler);
                itemInstance.transform.SetNormalizedPosition(_containerItems, position);
                MapItems.Add(itemInstance);
            }
        }

        private void UpdateYouHere()
        {
            Transform character = NavigationModule.TransformCharacter;
            // The marker and tip show only when the config enables them and a character transform
            // exists.
            bool notNull = MapConfig._showYouHere && character != null;
            
            if (notNull)
            {
                UpdateYouHerePosition(character);
            }

            _tipYouHere.SetActive(notNull);
            _transformYouHere.gameObject.SetActive(notNull);
        }

        private void UpdateYouHerePosition(Transform character)
        {
            RectTransform container = GetYouHereContainer();
            Vector2 position = NavigationModule.GetNormalizedOnMap(character.position);
            
            _transformYouHere.SetParent(container);
            // As the last sibling, the marker is drawn above the map items in the same container.
            _transformYouHere.SetAsLastSibling();
            // Character yaw becomes a negated z rotation: a yaw of 90 gives z of -90, so the arrow
            // turns clockwise on screen as the character turns right.
            _transformYouHere.localEulerAngles = Vector3.back * character.localEulerAngles.y;
            _transformYouHere.SetNormalizedPosition(container, position);
        }

        private RectTransform GetYouHereContainer()
        {
            // In custom mode the custom map root must be a RectTransform, or the cast throws.
            return !MapConfig.UseCustom
                ? _containerItems
                : (RectTransform)_customMapInstance.transform;
        }

        private void ReleaseMap()
        {
            // A live custom instance means custom mode was used; otherwise the map texture is
            // cleared instead.
            if (_customMapInstance != null)
            {
                PoolPrefabs.Release(_customMapInstance, _customMapPrefab, _containerMap);
                _customMapInstance = null;
            }
            else
            {
                _rawImageFitter.SetTexture(null);
            }
        }

        private void ReleaseMapContent()
        {
            // Only generated items go back to the pool here; custom items belong to the custom map
            // instance released in ReleaseMap.
            PoolPrefabs.ReleaseAndClear(MapItems, _itemPrefab, _containerItems);
        }

        private void MapItemHandler(int locationId)
        {
            // The selection is reported before the popup hides.
            _onSelected.SafeInvoke(locationId);
            Hide();
        }
    }
}
