/*
 * Admin panel for material overrides that also controls the baking lighting level. The slider
 * shows AdminModule.BakingLighting multiplied by 5 and writes back the slider value divided by 5.
 * For example, a lighting of 0.4 shows as 2, and moving the slider to 3 sets 0.6. Picking an entry
 * in the overrides list opens the selected-override panel, and disabling the panel releases the
 * baked thumbnails.
 */
using SelviVio.Runtime.App.Modules.Admin;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
	public class MaterialOverridesSubview : BaseAdminSubview
    {
        /// <summary>
        /// The factor between the stored lighting value and the slider position, used in both
        /// directions.
        /// </summary>
        private const float BakingLighting2SliderValue = 5.0f;
		[SerializeField]
        private Slider _sliderBakingLighting;
        [SerializeField]
        private Toggle _toggleFindMaterials;
        [SerializeField]
        private OverridesSubview _overridesSubview;
        [SerializeField]
        private SelectedOverrideSubview _selectedOverrideSubview;

        private static MaterialOverridesData Data =>
	        SharedModel.GetOrInitServer<MaterialOverridesData>(DataIds.MaterialOverrides);

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateView();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
			AdminModule.ReleaseBakedThumbnails();
        }

        private static void BakingLightingHandler(float value)
        {
			AdminModule.ChangeBakingLighting(value / BakingLighting2SliderValue);
        }

        private void UpdateView()
        {
            // Set before AddHandlers runs, so showing the stored value does not call
            // BakingLightingHandler and write it back.
            _sliderBakingLighting.value = AdminModule.BakingLighting * BakingLighting2SliderValue;
            // The find-materials toggle starts on only when there are no overrides yet.
            _toggleFindMaterials.isOn = Data.Overrides.Count == 0;
            // Each opening starts with no override selected.
            _selectedOverrideSubview.Hide();
        }

        private void AddHandlers()
		{
			_sliderBakingLighting.onValueChanged.AddListener(BakingLightingHandler);
			_overridesSubview.OnSelect += _selectedOverrideSubview.Show;
		}

		private void RemoveHandlers()
		{
			_sliderBakingLighting.onValueChanged.RemoveListener(BakingLightingHandler);
			_overridesSubview.OnSelect -= _selectedOverrideSubview.Show;
		}
	}
}
