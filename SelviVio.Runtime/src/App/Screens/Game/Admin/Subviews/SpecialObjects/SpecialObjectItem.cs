/*
 * A toggle row for one server special object id, labelled with that id's enum name. Changes are
 * reported through a callback that takes no arguments.
 */
using System;
using TMPro;
using PrinoNo.EnumLib.Runtime.Model;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.SpecialObjects
{
	public class SpecialObjectItem : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _text;
        [SerializeField]
        private Toggle _toggle;

        public int SpecialObjectId { get; private set; }

        public bool IsSelected => _toggle.isOn;

        public void Init(int specialObjectId, bool isActive, Action onChanged)
        {
			SpecialObjectId = specialObjectId;

			_text.text = EnumModel
				.GetEnumName<SpecialObjectServerEnumAttribute>(specialObjectId);
			// Set before the listener is added, so the initial state does not call onChanged.
			_toggle.isOn = isActive;
			// The new value is dropped, and the owner reads the state through IsSelected.
			_toggle.onValueChanged.AddListener(_ => onChanged());
        }
	}
}
