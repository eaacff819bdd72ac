/*
 * Renders a user's card and reports its record texture size once the card is ready. FillWith sets
 * the sender's badge and the text labels. If any configured badge entry needs full badge data, it
 * requests that data from FirebaseService. Success or failure then leads to ProcessComplete, which
 * rebuilds the badge info items, forces a layout pass and invokes the stored callback with
 * _recordTextureSize.
 */
namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Items {
    public class CardItem : UnityEngine.MonoBehaviour {
        [UnityEngine.SerializeField] private SelviVio.Runtime.App.Components.BadgeInfoItem _badgeInfoPrefab;

        [UnityEngine.SerializeField] private UnityEngine.Transform _container;

        [UnityEngine.SerializeField] private SelviVio.Runtime.Core.Services.Loading.Components.BaseLoadingHelper _loadingHelper;

        [UnityEngine.SerializeField] private UnityEngine.Vector2Int _recordTextureSize;

        /// <summary>
        /// Inspector list of badge slots to show. Entries with _useFull set cause the extra
        /// full-data request.
        /// </summary>
        [UnityEngine.SerializeField] private BadgeIndex[] _badgeIndices = System.Array.Empty<CardItem.BadgeIndex>();

        [UnityEngine.SerializeField] private System.Collections.Generic.List<TMPro.TMP_Text> _texts = new System.Collections.Generic.List<TMPro.TMP_Text>();

        /// <summary>
        /// Info items this card created through the pool. They are released at the start of each
        /// rebuild, so repeated fills do not pile up.
        /// </summary>
        private readonly System.Collections.Generic.List<SelviVio.Runtime.App.Components.BadgeInfoItem> _infoItems = new System.Collections.Generic.List<SelviVio.Runtime.App.Components.BadgeInfoItem>();

        /// <summary>
        /// Starts as a no-op so the field is never null before FillWith assigns the real callback.
        /// </summary>
        private System.Action<UnityEngine.Vector2Int> _onComplete = delegate { };

        private int _userId;

        private static SelviVio.Runtime.Core.Models.Users.Configs.BadgesConfig BadgesConfig => PrinoNo.AssFramework.Runtime.App.Modules.Config.ConfigModule.GetConfig<SelviVio.Runtime.Core.Models.Users.Configs.BadgesConfig>();

        /// <summary>
        /// The stored callback fires only after the badge path finishes. With no full-data entries
        /// this happens synchronously inside this call; otherwise it happens when the request
        /// succeeds or fails.
        /// </summary>
        public void FillWith(SelviVio.Runtime.Activities.Modules.Contacts.Model.Data.BaseCardData data, System.Action<UnityEngine.Vector2Int> onComplete) {
            _onComplete = onComplete;
            _userId = data.SenderUserId;
            SelviVio.Runtime.App.Utils.BadgeUtil.Set(_userId, _loadingHelper);
            SetTexts(data.StringArray);
            RequestBadgeFullOrComplete();
        }

        /// <summary>
        /// Scales uniformly by the smaller of the two ratios so the card fits inside its parent.
        /// For example, with a parent of 400x300 and a card of 800x400, the ratios are 0.5 and
        /// 0.75, so the scale is 0.5. Both this transform and its parent must be RectTransforms, or
        /// the casts throw.
        /// </summary>
        public void FitInParentByScale() {
            UnityEngine.RectTransform thisRect = (UnityEngine.RectTransform) transform;
            UnityEngine.RectTransform parentRect = (UnityEngine.RectTransform) thisRect.parent;
            UnityEngine.Rect thisSize = thisRect.rect;
            UnityEngine.Rect parentSize = parentRect.rect;
            float widthScale = parentSize.width / thisSize.width;
            float heightScale = parentSize.height / thisSize.height;
            float scale = UnityEngine.Mathf.Min(widthScale, heightScale);
            thisRect.localScale = scale * UnityEngine.Vector3.one;
        }

        private void SetTexts(System.Collections.Generic.IReadOnlyList<string> values) {
            // Writes only as many labels as both lists allow: with 3 labels and 5 strings, the
            // first 3 labels get text and the rest of the strings are ignored. With 5 labels and 3
            // strings, labels 4 and 5 keep their previous text.
            int last = UnityEngine.Mathf.Min(_texts.Count, values.Count);

            for (int i = 0; i < last; i++) {
                _texts[i].text = values[i];
            }
        }

        private void RequestBadgeFullOrComplete() {
            // The network request is made only if at least one entry asks for full badge data.
            bool needFullRequest = System.Array.Exists(_badgeIndices, CardItem.BadgeIndex.PredicateFull);

            if (needFullRequest) {
                SelviVio.Runtime.Core.Services.Firebase.FirebaseService.GetUser<SelviVio.Runtime.Core.Models.Users.Data.BadgeFullData>(_userId, 1, BadgeHandler, BadgeFailHandler);
            } else {
                ProcessComplete();
            }
        }

        private void BadgeHandler(SelviVio.Runtime.Core.Models.Users.Data.BadgeFullData data) {
            // A response that arrives after the component was disabled is dropped, and in that
            // case _onComplete is not invoked.
            if (enabled) {
                ProcessComplete(data);
            }
        }

        /// <summary>
        /// On failure the card still completes, with no full data, so entries that need it are
        /// skipped.
        /// </summary>
        private void BadgeFailHandler(PrinoNo.FirebaseLib.Runtime.Model.Enumerations.FirebaseFail fail) {
            ProcessComplete();
        }

        private void ProcessComplete() {
            ProcessComplete(null);
        }

        private void ProcessComplete(SelviVio.Runtime.Core.Models.Users.Data.BadgeFullData badgeFull) {
            // The basic badge comes from UsersModel, not from the request, so it is available even
            // when the full request fails.
            SelviVio.Runtime.Core.Models.Users.Data.BadgeData badge = SelviVio.Runtime.Core.Models.Users.UsersModel.GetBadge(_userId);
            UnityEngine.RectTransform thisRect = (UnityEngine.RectTransform) transform;

            UpdateInfoItems(badge, badgeFull);
            // Forces the layout to rebuild right away, so sizes are up to date before the callback
            // runs.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(thisRect);
            _onComplete.Invoke(_recordTextureSize);
        }

        private void UpdateInfoItems(SelviVio.Runtime.Core.Models.Users.Data.BadgeData badge, SelviVio.Runtime.Core.Models.Users.Data.BadgeFullData badgeFull) {
            PrinoNo.CoreLib.Runtime.Patterns.Pool.PoolPrefabs.ReleaseAndClear(_infoItems, _badgeInfoPrefab, _container);

            foreach (CardItem.BadgeIndex badgeIndex in _badgeIndices) {
                UpdateInfoItem(badge, badgeFull, badgeIndex);
            }
        }

        private void UpdateInfoItem(SelviVio.Runtime.Core.Models.Users.Data.BadgeData badge, SelviVio.Runtime.Core.Models.Users.Data.BadgeFullData badgeFull, CardItem.BadgeIndex badgeIndex) {
            // Entries that need full data are skipped when none was received; entries using the
            // basic badge still show.
            if (badgeIndex._useFull && badgeFull == null) {
                return;
            }

            SelviVio.Runtime.App.Components.BadgeInfoItem item = badgeIndex._badgeInfoItem;
            // Each of these choices follows _useFull, so the byte values, string values and config
            // item list all come from the same data set.
            byte[] badgeValues = badgeIndex._useFull ? badgeFull.ByteArray : badge.ByteArray;
            int index = badgeIndex._index;
            SelviVio.Runtime.Core.Models.Users.Configs.BadgesConfig.Item[] items = badgeIndex._useFull ? BadgesConfig.ItemsBadgeFull : BadgesConfig.ItemsBadge;
            var values = badgeIndex._useFull ? badgeFull.StringArray : badge.StringArray;
            bool exists = item != null;

            // An entry with a preassigned item is filled in place. Otherwise AddItemIfNeed gets
            // the prefab, container and _infoItems list so it can add a pooled item.
            if (exists) {
                SelviVio.Runtime.App.Utils.BadgeUtil.Set(item, index, items, badgeValues, values);
                return;
            }

            SelviVio.Runtime.App.Utils.BadgeUtil.AddItemIfNeed(index, items, badgeValues, values, _badgeInfoPrefab, _container, _infoItems);
        }

        /// <summary>
        /// One Inspector entry: which badge index to show, whether it reads full or basic badge
        /// data, and an optional fixed item to fill instead of a pooled one.
        /// </summary>
        [System.Serializable]
        private class BadgeIndex {
            public SelviVio.Runtime.App.Components.BadgeInfoItem _badgeInfoItem;

            public int _index;

            public bool _useFull;

            /// <summary>
            /// A cached static predicate, so the Array.Exists check does not build a new delegate
            /// on each call.
            /// </summary>
            public static readonly System.Predicate<BadgeIndex> PredicateFull = badge => badge._useFull;
        }
    }
}
