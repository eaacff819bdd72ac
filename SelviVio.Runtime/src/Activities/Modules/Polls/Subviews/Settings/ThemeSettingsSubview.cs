/*
 * Edits theme settings, made up of a title, an integer IndexOffset and a list of themes entered
 * one per line.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews.Settings
{
    public class ThemeSettingsSubview : BaseSettingsSubview<ThemeSettings>
    {
        [SerializeField] private TMP_InputField _inputFieldTitle;
        [SerializeField] private TMP_InputField _inputFieldIndexOffset;
        [SerializeField] private TMP_InputField _inputFieldThemes;

        protected override void SetDataFromUI()
        {
            Data.Title = _inputFieldTitle.text;
            // int.Parse throws on non-numeric offset text. The themes are split on the newline
            // character so each line becomes one entry, and SetUIFromData joins them back the same
            // way.
            Data.IndexOffset = int.Parse(_inputFieldIndexOffset.text);
            Data.Themes = _inputFieldThemes.text.Split("\n"[0]);
        }
        
        protected override void SetUIFromData(ThemeSettings data)
        {
            _inputFieldTitle.text = data.Title;
            _inputFieldIndexOffset.text = data.IndexOffset.ToString();
            _inputFieldThemes.text = String.Join("\n", data.Themes);
        }
    }
}
