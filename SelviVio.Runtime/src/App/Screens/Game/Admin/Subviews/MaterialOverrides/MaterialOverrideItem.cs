/*
 * Shows one material override as a row: the simplified name of the original material, plus an
 * original and an override preview for its id. Its select and remove buttons pass the row itself
 * to callbacks given in Set. The button listeners exist only while the object is enabled, and they
 * are removed on disable.
 */
using System;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
	public sealed class MaterialOverrideItem : AutoSetOnValidateMonoBehaviour
	{
		[SerializeField]
		private Button _buttonRemove;
		[SerializeField]
		private Button _buttonSelect;
		[SerializeField]
		private PreviewMaterialItem _previewOriginal;
		[SerializeField]
		private PreviewMaterialItem _previewOverride;
		[SerializeField]
		private TMP_Text _text;

		/// <summary>
		/// No-op defaults, so a click before Set does nothing instead of failing on null.
		/// </summary>
		private Action<MaterialOverrideItem> _onRemove = _ => { };
		private Action<MaterialOverrideItem> _onSelect = _ => { };
		private string _id = string.Empty;

		public MaterialSerializedData Data { get; private set; }

		public void Set(MaterialSerializedData data, Action<MaterialOverrideItem> onSelect,
			Action<MaterialOverrideItem> onRemove)
		{
			Data = data;
			_onSelect = onSelect;
			_onRemove = onRemove;
			// The id is cached from data at Set time, and the previews and the name lookup use it.
			_id = data.Id;
			UpdateView();
		}
		
		private void OnEnable()
		{
			_buttonRemove.onClick.AddListener(RemoveHandler);
			_buttonSelect.onClick.AddListener(SelectHandler);
		}

		private void OnDisable()
		{
			_buttonRemove.onClick.RemoveListener(RemoveHandler);
			_buttonSelect.onClick.RemoveListener(SelectHandler);
		}

		private void UpdateView()
		{
			// The module is given the whole override data before the two preview widgets are set
			// from the same id.
			MaterialOverridesModule.PreviewMaterialOverride(Data);
			var originalMaterial = MaterialOverridesModule.GetOriginalMaterial(_id);
			// The label is the original material's name simplified by StringUtil, not the
			// override's name.
			var name = StringUtil.SimplifyName(originalMaterial.name);
			_previewOriginal.Set(_id);
			_previewOverride.Set(_id);
			_text.text = name;
		}

		private void RemoveHandler()
		{
			_onRemove(this);
		}

		private void SelectHandler()
		{
			_onSelect(this);
		}
	}
}
