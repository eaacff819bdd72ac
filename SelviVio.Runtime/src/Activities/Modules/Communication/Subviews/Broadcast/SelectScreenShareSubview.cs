/*
 * Popup that lists available screen-share sources and starts sharing the chosen one. Each source
 * is drawn by a pooled ScreenShareItem that shows its name and thumbnail and reports clicks
 * through a callback set by the list. The list is rebuilt on every enable. Picking an item hides
 * the popup and starts the broadcast screen with that variant. With no sources, the popup hides at
 * once and starts the broadcast screen without a variant.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AgoraLib.Runtime.Model.VO;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Broadcast
{
    public class ScreenShareItem : MonoBehaviour
    {
        [SerializeField]
        private Button _buttonItem;

        [SerializeField]
        private RawImageFitter _rawImageFitterThumb;

        [SerializeField]
        private TMPro.TMP_Text _textName;

        /// <summary>
        /// A no-op default stands in until Set supplies the list's callback.
        /// </summary>
        private System.Action<ScreenShareItem> _onSelect = _ => { };

        public ScreenShareVariant ScreenShareVariant { get; private set; }

        public void Set(ScreenShareVariant variant, System.Action<ScreenShareItem> onSelect)
        {
            ScreenShareVariant = variant;
            _onSelect = onSelect;
            _textName.text = variant.Name;
            SetTexture(_rawImageFitterThumb, variant.FlipModes, variant.TextureThumb);
        }

        private static void SetTexture(RawImageFitter fitter, PrinoNo.CoreLib.Runtime.Enumerations.FlipModes flipModes, Texture texture)
        {
            // The UV rectangle comes from the variant's flip modes, and the thumbnail object is
            // hidden when there is no texture.
            fitter.RectUV = RectUtil.GetRectUV(flipModes);
            fitter.SetTexture(texture);
            fitter.gameObject.SetActive(texture != null);
        }

        private void OnEnable()
        {
            // The click listener follows the enable state, so a pooled item that is disabled stops
            // reporting selections.
            _buttonItem.onClick.AddListener(SelectHandler);
        }

        private void OnDisable()
        {
            _buttonItem.onClick.RemoveListener(SelectHandler);
        }

        private void SelectHandler()
        {
            _onSelect.SafeInvoke(this);
        }
    }

    public class SelectScreenShareSubview : BasePopupSubview
    {
        /// <summary>
        /// Live items are tracked so ReleaseAndClear can return them to the pool before the next
        /// rebuild.
        /// </summary>
        private readonly List<ScreenShareItem> _items = new List<ScreenShareItem>();

        [SerializeField]
        private ScreenShareItem _itemPrefab;

        [SerializeField]
        private ScrollRect _scrollRect;

        protected override void Awake()
        {
            base.Awake();
            // The prefab is only a template for the pool and never shown as an entry itself.
            _itemPrefab.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ProcessVariants();
        }

        private void ProcessVariants()
        {
            var variants = CommunicationSystem.Video.GetScreenShareVariants();
            if (variants.Count > 0)
            {
                // Releasing before adding keeps items from one enable from piling up with the
                // next.
                ReleaseItems();
                AddItems(variants);
            }
            else
            {
                Hide();
                // With no variants to choose from, sharing starts without a variant argument
                // instead of waiting for a selection.
                CommunicationModel.ChangeBroadcastScreen(true);
            }
        }

        private void ReleaseItems()
        {
            PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _scrollRect.content);
        }

        private void AddItems(IEnumerable<ScreenShareVariant> variants)
        {
            foreach (var variant in variants)
            {
                var item = PoolPrefabs.Get(_itemPrefab, _scrollRect.content);
                item.Set(variant, ScreenShareItemHandler);
                _items.Add(item);
            }
        }

        private void ScreenShareItemHandler(ScreenShareItem item)
        {
            // The popup hides before the broadcast screen changes, mirroring the empty-list path.
            Hide();
            CommunicationModel.ChangeBroadcastScreen(true, item.ScreenShareVariant);
        }
    }
}
