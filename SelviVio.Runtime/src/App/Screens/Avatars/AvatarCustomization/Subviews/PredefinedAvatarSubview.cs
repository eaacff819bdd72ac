/*
 * Lists the predefined avatars of one category at a time and lets a row of toggles switch between
 * categories. On enable it collects the distinct categories from
 * AvatarsModule.AvailablePredefinedAvatars, sets up the toggles and fills the item list for
 * AvatarsModule.CustomizationPredefinedCategory. The base subview reads that list through
 * GetNumItems and GetAvatarItem and reports picks through HandlePreviewSelected. Toggle i stands
 * for category i of the collected list.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews
{
    public class PredefinedAvatarSubview : BaseCustomizationSubview
    {
        #region Constants



        #endregion
        
        
        
        #region Public and Serialized Fields

        
        
        #endregion
        
        
        
        #region Private and Protected Fields

        /// <summary>
        /// Matched to _categories by index; toggles beyond the number of categories stay hidden and
        /// never match.
        /// </summary>
        [SerializeField] 
        private List<Toggle> _toggles = new List<Toggle>();
        
        /// <summary>
        /// Each category value once; Distinct keeps the order in which values first appear.
        /// </summary>
        private readonly List<int> _categories = new List<int>();
        
        /// <summary>
        /// Avatars of the current category; every index the overrides receive points into this
        /// list.
        /// </summary>
        private readonly List<AvatarsAssetsData.PredefinedAvatarData> _predefinedAvatars =
            new List<AvatarsAssetsData.PredefinedAvatarData>();

        #endregion



        #region Properties

        protected override bool UsePredefined => true;

        #endregion
        
        
        
        #region Unity Methods

        protected override void OnEnable()
        {
            base.OnEnable();
            
            AvatarsModule.ChangeAvatarsCameraMode(AvatarsCameraMode.Default);
            
            // Categories must be built before the toggles, which index into them, and the item
            // list is filled last.
            PrepareCategories();
            PrepareCustomization();
            PrepareToggles();
            SelectCategory(AvatarsModule.CustomizationPredefinedCategory);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            RemoveToggleHandlers();
        }

        #endregion



        #region Public Methods

        

        #endregion
        
        
        
        #region Private Methods

        private void PrepareCategories()
        {
            _categories.Clear();
            _categories.AddRange(AvatarsModule.AvailablePredefinedAvatars.Select(a => a._category).Distinct());
        }
        
        private void PrepareToggles()
        {
            for (int i = 0; i < _toggles.Count; i++)
            {
                var exists = i < _categories.Count;
                // With a single category no toggle is shown, since there is nothing to switch
                // between.
                _toggles[i].gameObject.SetActive(exists && _categories.Count > 1);
                _toggles[i].isOn = exists && _categories[i] == AvatarsModule.CustomizationPredefinedCategory;
                // A listener is added on each enable, so RemoveToggleHandlers in OnDisable keeps
                // them from piling up.
                _toggles[i].onValueChanged.AddListener(ToggleHandler);
            }
        }
        
        private void RemoveToggleHandlers()
        {
            foreach (var toggle in _toggles)
            {
                toggle.onValueChanged.RemoveListener(ToggleHandler);
            }
        }

        private void SelectCategory(int category)
        {
            _predefinedAvatars.Clear();
            _predefinedAvatars.AddRange(AvatarsModule.AvailablePredefinedAvatars.Where(a => a._category == category));
            // The items are rebuilt right away so the shown list matches the new category.
            RecreateItems();
        }
        
        private void ToggleHandler(bool state)
        {
            // Every toggle shares this handler and it also fires when a toggle turns off, so only
            // an "on" event acts, and it finds the category by scanning for the first toggle that
            // is on.
            if (state)
            {
                for (int i = 0; i < _categories.Count; i++)
                {
                    if (_toggles[i].isOn)
                    {
                        SelectCategory(_categories[i]);
                        break;
                    }
                }
            }
        }

        #endregion



        #region UI Callbacks



        #endregion
        
        
        
        #region Overrides

        protected override AvatarsAssetsData.BaseAvatarItemData GetAvatarItem(int index)
        {
            // The index runs from 0 to GetNumItems() - 1 of the current category.
            return _predefinedAvatars[index];
        }

        protected override int GetNumItems()
        {
            return _predefinedAvatars.Count;
        }

        protected override void HandlePreviewSelected(int index)
        {
            // The avatar goes into the customization first, then the visualization is refreshed
            // with the Effect change mode.
            AvatarsModule.ApplyToCustomization(_predefinedAvatars[index]);
            AvatarsModule.ApplyToVisualization(VisualizationChangeMode.Effect);
        }
        
        protected override void InitPreviewVisualization(AvatarVisualizationData visualization, int index)
        {
            // Shows the avatar at this index of the current category in the preview visualization
            // passed in.
            AvatarsModule.SetVisualization(visualization, _predefinedAvatars[index]);
        }

        #endregion
    }
}
