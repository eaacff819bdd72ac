/*
 * Shows one material as a toggleable row. Set stores the id and callback, sets the toggle, takes a
 * display name from the original material and pushes the id and name to the preview and label.
 * While the row is enabled, each toggle change passes the row itself to the callback, so the owner
 * reads Id and IsOn back from it.
 */
using System;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public class MaterialToggleItem : MonoBehaviour
    {
        [SerializeField] private PreviewMaterialItem _preview;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Toggle _toggle;
        /// <summary>
        /// Starts as a no-op so a toggle change before Set has nothing to call.
        /// </summary>
        private Action<MaterialToggleItem> _onToggle = _ => { };

        public string Id { get; private set; } = string.Empty;
        public string SimplifiedName { get; private set; } = string.Empty;
        public bool IsOn => _toggle.isOn;

        public void Set(string id, bool isOn, Action<MaterialToggleItem> onToggle)
        {
            Id = id;
            _onToggle = onToggle;

            // Assigning isOn raises onValueChanged when the value changes, so while the row is
            // enabled this can already call the new callback.
            _toggle.isOn = isOn;

            UpdateSimplifiedName();
            UpdateView();
        }

        private void OnEnable()
        {
            _toggle.onValueChanged.AddListener(ToggleHandler);
            UpdateView();
        }

        private void OnDisable() => _toggle.onValueChanged.RemoveListener(ToggleHandler);

        private void UpdateSimplifiedName()
        {
            var material = MaterialOverridesModule.GetOriginalMaterial(Id, true);
            // If no original material is found, the name stays empty.
            SimplifiedName = material != null ? StringUtil.SimplifyName(material.name) : string.Empty;
        }

        private void UpdateView()
        {
            _preview.Set(Id);
            _text.text = SimplifiedName;
        }

        /// <summary>
        /// The bool is ignored; the owner reads the state through IsOn.
        /// </summary>
        private void ToggleHandler(bool _) => _onToggle.Invoke(this);
    }
}
