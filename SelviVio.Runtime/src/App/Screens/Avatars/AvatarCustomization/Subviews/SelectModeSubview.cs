/*
 * Popup where the user picks predefined or wardrobe customization mode, or goes back. Each button
 * only forwards its click to a public event, and a listener decides what happens. Button listeners
 * are attached in OnEnable and detached in OnDisable, so each enable leaves exactly one handler
 * per button.
 */
using System;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews
{
    public class SelectModeSubview : BasePopupSubview
    {
        #region Events and Delegates

        /// <summary>
        /// Each event starts with an empty delegate, so Invoke works even when nobody has
        /// subscribed.
        /// </summary>
        public event Action OnBack = delegate { };
        public event Action OnWantPredefined = delegate { };
        public event Action OnWantWardrobe = delegate { };

        #endregion



        #region Public and Serialized Fields

        #endregion



        #region Private and Protected Fields

        [SerializeField]
        private Button _buttonBack;
        
        [SerializeField]
        private Button _buttonPredefinedMode;
        
        [SerializeField]
        private Button _buttonWardrobeMode;

        #endregion



        #region Properties

        /// <summary>
        /// Escape does not close this popup; the user must choose a button.
        /// </summary>
        protected override bool UseEscapeForHide => false;

        #endregion



        #region Unity Methods

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // The back button appears only once customizer mode has been entered more than once;
            // on the first entry (count 1) it is hidden.
            _buttonBack.gameObject.SetActive(AvatarsModule.NumCustomizerModeEntered > 1);
            _buttonBack.onClick.AddListener(HandleBack);
            _buttonPredefinedMode.onClick.AddListener(HandleWantPredefined);
            _buttonWardrobeMode.onClick.AddListener(HandleWantWardrobe);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            // Matches the listeners added in OnEnable so that enabling again does not double them.
            _buttonBack.onClick.RemoveListener(HandleBack);
            _buttonPredefinedMode.onClick.RemoveListener(HandleWantPredefined);
            _buttonWardrobeMode.onClick.RemoveListener(HandleWantWardrobe);
        }
        
        #endregion



        #region Public Methods

        #endregion


        
        #region Private Methods

        private void HandleBack() => OnBack.Invoke();

        private void HandleWantPredefined() => OnWantPredefined.Invoke();

        private void HandleWantWardrobe() => OnWantWardrobe.Invoke();

        #endregion
    }
}
