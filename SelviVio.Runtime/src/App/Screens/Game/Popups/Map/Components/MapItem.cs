/*
 * One location on the map popup, with a button on the map and a second button listed in a scroll
 * view. Clicking either one reports the location id through the callback given at init, and
 * hovering the map button scrolls the list to its entry. Generated items take their id and text
 * from LocationData, while items placed in a custom map keep their serialized id.
 */
using System;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using PrinoNo.UILib.Runtime.Components.Helpers;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Screens.Game.Popups.Map.Components
{
    public class MapItem : MonoBehaviour, IWithEnumAttributes
    {
        [SerializeField, LocationEnum] private int _locationId = 1;
        [SerializeField] private Button _buttonOnMap;
        [SerializeField] private Button _buttonOnScroll;
        [SerializeField] private HoverHelper _hoverHelperOnMap;
        [SerializeField] private BaseTextLocalizer[] _texts = Array.Empty<BaseTextLocalizer>();
        
        private Action<int> _onClicked;
        private ScrollRect _scrollRect;

        /// <summary>
        /// Used for generated items; the id from data replaces the serialized one before the shared
        /// overload runs.
        /// </summary>
        public void InitWith(LocationData data, ScrollRect scroll, Action<int> onClicked)
        {
            _locationId = data._locationId;
            
            UpdateTexts(data);
            InitWith(scroll, onClicked);
        }

        public void InitWith(ScrollRect scroll, Action<int> onClicked)
        {
            _onClicked = onClicked;
            _scrollRect = scroll;
            
            // The scroll button leaves this item's hierarchy and becomes the last child of the
            // scroll content, so entries are listed in init order.
            _buttonOnScroll.transform.SetParent(scroll.content);
            _buttonOnScroll.gameObject.SetActive(true);
            // Activating the item runs OnEnable if it was inactive, which binds the click and
            // hover handlers.
            gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
            // The scroll button is no longer a child, so disabling this item would not hide it
            // without this line.
            _buttonOnScroll.gameObject.SetActive(false);
        }

        private void AddHandlers()
        {
            _buttonOnMap.onClick.AddListener(ButtonHandler);
            _buttonOnScroll.onClick.AddListener(ButtonHandler);
            _hoverHelperOnMap.OnHover += HoverHelperHandler;
        }

        private void RemoveHandlers()
        {
            _buttonOnMap.onClick.RemoveListener(ButtonHandler);
            _buttonOnScroll.onClick.RemoveListener(ButtonHandler);
            _hoverHelperOnMap.OnHover -= HoverHelperHandler;
        }

        private void UpdateTexts(LocationData data)
        {
            foreach (BaseTextLocalizer text in _texts)
            {
                text.ChangeId(data._nameOnMapLocalizationId);
            }
        }

        private void ButtonHandler()
        {
            _onClicked.SafeInvoke(_locationId);
        }

        private void HoverHelperHandler()
        {
            // Null until InitWith has run, so hovers before then do nothing.
            if (_scrollRect != null)
            {
                UIUtil.ScrollTo(_scrollRect, _buttonOnScroll.transform);
            }
        }
    }
}
