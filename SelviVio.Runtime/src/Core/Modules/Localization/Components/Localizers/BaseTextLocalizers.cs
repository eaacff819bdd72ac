/*
 * Keeps a Unity Text or TMP text label showing the localized string for an id, and refreshes it
 * whenever the active localization changes while the component is enabled. The abstract base owns
 * the id and the format arguments and asks the module for the translated string. The two
 * subclasses only read and write their own text component. If no id is set, the label's current
 * text is used as the id the first time one is needed.
 */
using System;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Modules.Localization;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Core.Modules.Localization.Components.Localizers
{
    #region NoFonts
    public abstract class BaseTextLocalizer : AutoSetOnValidateMonoBehaviour
    {
        #region FromEditor

        [SerializeField]
        private string _id;
        [SerializeField]
        private string[] _customValues = Array.Empty<string>();

        #endregion
        
        /// <summary>
        /// An empty id is replaced by the label's current text and cached in _id, so the text typed
        /// in the editor doubles as the lookup key. After ResetText the label is also empty, so the
        /// id stays empty until ChangeId sets one.
        /// </summary>
        private string Id => !string.IsNullOrEmpty(_id) ? _id : _id = GetLabelText();
        private object[] ForFormat
        {
            get
            {
                // The editor-set custom values become format arguments only when the current
                // arguments are empty. They are converted to objects once and cached, so a
                // ChangeId call with no arguments falls back to them as well.
                if (_forFormat.Length == 0 && _customValues.Length != 0)
                {
                    _forFormat = _customValues.Select(v => (object)v).ToArray();
                }

                return _forFormat;
            }
        }

        private object[] _forFormat = Array.Empty<object>();

        public static void AddLocalizationAndChangeId(BaseTextLocalizer text, string localizations)
        {
            LocalizationModule.AddLocalization(localizations);
            // Registers the TSV text first, then uses the first cell of the first row as the new
            // id. The null-conditionals only give a null id when the parse result or its first row
            // is null.
            text.ChangeId(ParsingUtil.ParseTsv(localizations)?[0]?[0]);
        }

        /// <summary>
        /// Replaces any earlier arguments and refreshes the text at once, even while the component
        /// is disabled.
        /// </summary>
        public void ChangeId(string id, params object[] forFormat)
        {
            _id = id;
            _forFormat = forFormat;
            UpdateText();
        }

        public void ResetText()
        {
            _id = string.Empty;
            ResetTextImpl();
        }

        /// <summary>
        /// Refreshes right away so the text is correct after a localization change that happened
        /// while disabled, then listens for later changes.
        /// </summary>
        protected virtual void OnEnable()
        {
            UpdateText();

            LocalizationModule.OnLocalizationChanged += UpdateText;
        }

        protected virtual void OnDisable()
        {
            LocalizationModule.OnLocalizationChanged -= UpdateText;
        }

        protected abstract void UpdateText();
        protected abstract void ResetTextImpl();
        protected abstract string GetLabelText();

        /// <summary>
        /// Looks up Id in the current localization column with ForFormat as arguments. Both are
        /// resolved lazily by the properties above.
        /// </summary>
        protected string GetLocalized()
        {
            return LocalizationModule.GetLocalizationFor(Id, ForFormat);
        }
    }

    #endregion

    [RequireComponent(typeof(Text))]
    public class TextLocalizer : BaseTextLocalizer
    {
        [SerializeField, AutoSet]
        protected Text _text;

        protected override void UpdateText()
        {
            _text.text = GetLocalized();
        }

        protected override void ResetTextImpl()
        {
            _text.text = string.Empty;
        }

        protected override string GetLabelText()
        {
            return _text.text;
        }
    }

    [RequireComponent(typeof(TMP_Text))]
    public class TextProLocalizer : BaseTextLocalizer
    {
        [SerializeField, AutoSet]
        protected TMP_Text _text;

        protected override void UpdateText()
        {
            _text.text = GetLocalized();
        }

        protected override void ResetTextImpl()
        {
            _text.text = string.Empty;
        }

        protected override string GetLabelText()
        {
            return _text.text;
        }
    }
}
