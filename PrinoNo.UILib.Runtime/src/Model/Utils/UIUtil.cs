/*
 * Helpers for TextMeshPro dropdowns, delayed selection and scrolling, scrolling to an item, and
 * required-field checks. Dropdown options come from caches keyed by text or by text and sprite, so
 * every list that uses the same label shares one OptionData instance. The SetDropdownOptions
 * overloads narrow from strings to option data and end in UpdateDropdownValue. The delayed helpers
 * need an active coroutine holder and do nothing otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Model.Utils
{
    public static class UIUtil
    {
        /// <summary>
        /// Ready-made delegate over the single-argument GetDropdownOption for callers that need a
        /// Func.
        /// </summary>
        public static readonly Func<string, TMP_Dropdown.OptionData> FuncDropdownOption = GetDropdownOption;

        /// <summary>
        /// Entries are only ever added, so the OptionData returned for a label is the same object
        /// on every later call. Changing its text changes it in every dropdown that uses it.
        /// </summary>
        private static readonly Dictionary<string, TMP_Dropdown.OptionData>
            OptionByText = new Dictionary<string, TMP_Dropdown.OptionData>();

        private static readonly Dictionary<string, Sprite, TMP_Dropdown.OptionData> OptionByTextAndSprite =
            new Dictionary<string, Sprite, TMP_Dropdown.OptionData>();

        public static TMP_Dropdown.OptionData GetDropdownOption(string text, Sprite sprite)
        {
            // A null sprite falls back to the text-only cache, so (text, null) and text alone
            // share one option.
            if (sprite == null) return GetDropdownOption(text);

            if (!OptionByTextAndSprite.TryGetValue(text, sprite, out var option))
            {
                option = new TMP_Dropdown.OptionData(text, sprite);
                OptionByTextAndSprite.Set(text, sprite, option);
            }

            return option;
        }

        public static TMP_Dropdown.OptionData GetDropdownOption(string text)
        {
            if (!OptionByText.TryGetValue(text, out var option))
            {
                option = new TMP_Dropdown.OptionData(text);
                OptionByText[text] = option;
            }

            return option;
        }

        public static TMP_Dropdown.OptionData GetDropdownValueOption(TMP_Dropdown dropdown)
        {
            // Reads the option at the dropdown's current index through GetOrDefault.
            // GetDropdownValueText below turns a null result into an empty string.
            return dropdown.options.GetOrDefault(dropdown.value);
        }

        public static string GetDropdownValueText(TMP_Dropdown dropdown)
        {
            return GetDropdownValueOption(dropdown)?.text ?? string.Empty;
        }

        public static void SetDropdownOptions(TMP_Dropdown dropdown, IList<string> texts, string value = "")
        {
            // IndexOf gives -1 for a value not in the list, and Max turns that into the first
            // option. For ["A", "B"], "B" selects 1, while "C" or the default empty string selects
            // 0.
            var option = Mathf.Max(texts.IndexOf(value), 0);
            SetDropdownOptions(dropdown, texts, option);
        }

        public static void SetDropdownOptions(TMP_Dropdown dropdown, IEnumerable<string> texts, int value = 0)
        {
            // Each label goes through the cache, so repeated labels share instances.
            var options = texts.Select(GetDropdownOption);
            SetDropdownOptions(dropdown, options, value);
        }

        public static void SetDropdownOptions(TMP_Dropdown dropdown, IEnumerable<TMP_Dropdown.OptionData> options,
            int value = 0)
        {
            dropdown.options.ReplaceWith(options);
            // The value is applied after the options are replaced so that it indexes the new list.
            UpdateDropdownValue(dropdown, value);
        }

        public static void UpdateDropdownValue(TMP_Dropdown dropdown, int value, bool refreshShownValue = true)
        {
            dropdown.value = value;
            if (refreshShownValue)
            {
                // RefreshShownValue redraws the caption even when the index stayed the same, which
                // matters after the options behind that index were replaced.
                dropdown.RefreshShownValue();
            }
        }

        public static void SelectAfterFramesIfNotMobile(Selectable selectable, MonoBehaviour coroutineHolder, int numFrames = 3)
        {
            if (!ApplicationUtil.IsMobile)
            {
                SelectAfterFrames(selectable, coroutineHolder, numFrames);
            }
        }

        public static void SelectAfterFrames(Selectable selectable, MonoBehaviour coroutineHolder, int numFrames = 3)
        {
            // Coroutines can't be started on an inactive GameObject, so the call is skipped
            // instead.
            if (coroutineHolder.gameObject.activeInHierarchy)
                coroutineHolder.CallAfterFrames(selectable.Select, numFrames);
        }

        public static void ScrollAfterFrames(ScrollRect scrollRect, MonoBehaviour coroutineHolder, int numFrames = 3
            , Vector2 normalizedPosition = default)
        {
            if (coroutineHolder.gameObject.activeInHierarchy)
                coroutineHolder.CallAfterFrames(() => scrollRect.normalizedPosition = normalizedPosition
                    , numFrames);
        }

        /// <summary>
        /// Sets the normalized position that centers the item in the viewport on each scrollable
        /// axis. It treats the item's local position as measured from the content's left edge and
        /// downward (negative y) from its top.
        /// </summary>
        public static void ScrollTo(ScrollRect scrollRect, Transform item)
        {
            var itemPosition = item.localPosition;
            var contentSize = scrollRect.content.rect.size;
            var viewportSize = scrollRect.viewport.rect.size;
            var half = viewportSize * 0.5f;
            // An axis counts only when it scrolls and its content overflows the viewport.
            // Otherwise the divisor below would be zero or negative, so that axis is set to 0.
            var isSizeHorizontal = scrollRect.horizontal && contentSize.x > viewportSize.x;
            var isSizeVertical = scrollRect.vertical && contentSize.y > viewportSize.y;
            // Example: viewport 200, content 600, item at x 300 gives (300 - 100) / 400 = 0.5.
            var normalizedPositionX = isSizeHorizontal
                ? (itemPosition.x - half.x) / (contentSize.x - viewportSize.x)
                : 0f;
            // Example: viewport 200, content 600 and an item at y -300 give 1 + (100 - 300) / 400
            // = 0.5. An item at y -100 gives 1, the top.
            var normalizedPositionY = isSizeVertical
                ? 1f + (half.y + itemPosition.y) / (contentSize.y - viewportSize.y)
                : 0f;
            // Clamping keeps items near the content edges from pushing the position outside 0..1.
            scrollRect.normalizedPosition = new Vector2(Mathf.Clamp01(normalizedPositionX),
                Mathf.Clamp01(normalizedPositionY));
        }

        public static bool TryIsCompleted(string inputText, MonoBehaviour coroutineHolder, GameObject gameObjectTip,
            float seconds = 1.5f)
        {
            // Any non-empty text counts as completed, including whitespace.
            return ProcessIsCompleted(inputText.Length > 0, coroutineHolder, gameObjectTip, seconds);
        }

        public static bool TryIsCompleted(Toggle toggle, MonoBehaviour coroutineHolder, GameObject gameObjectTip,
            float seconds = 1.5f)
        {
            return ProcessIsCompleted(toggle.isOn, coroutineHolder, gameObjectTip, seconds);
        }

        /// <summary>
        /// Shows the tip through CoroutinesUtil.ShowAndHide only when the check fails. The result
        /// is passed through so callers can use the call directly in a condition.
        /// </summary>
        private static bool ProcessIsCompleted(bool isCompleted, MonoBehaviour coroutineHolder, GameObject gameObjectTip, float seconds)
        {
            if (!isCompleted)
            {
                CoroutinesUtil.ShowAndHide(seconds, coroutineHolder, gameObjectTip);
            }

            return isCompleted;
        }
    }
}
