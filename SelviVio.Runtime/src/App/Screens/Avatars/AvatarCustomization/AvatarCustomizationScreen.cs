/*
 * Drives the avatar customization screen by wiring three subviews' events to each other and to
 * screen-level handlers, then choosing which subview appears first. On enable it resets the main
 * camera's field of view, subscribes every handler, applies the current user's roles mask, and
 * shows either the mode selector (when draft avatars exist) or the predefined-avatar subview.
 * Closing goes through Finish, which can write the serialized customization into the current
 * avatar's bytes, then hides the screen and leaves customizer mode. Each subscription made on
 * enable is undone on disable.
 */
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;

namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization
{
    public class AvatarCustomizationScreen : BaseAvatarsScreen
    {
        #region Private Variables

        [SerializeField]
        private ColorPickerSubview _colorPickerSubview;
        [SerializeField]
        private PredefinedAvatarSubview _predefinedAvatarSubview;
        [SerializeField]
        private SelectModeSubview _selectModeSubview;
        [SerializeField]
        private WardrobeAvatarSubview _wardrobeAvatarSubview;

        #endregion

        #region Private Methods

        /// <summary>
        /// Handlers are attached before EnterCustomization so that whichever subview it shows
        /// already forwards its back, finish and start events.
        /// </summary>
        private void OnEnable()
        {
            CamerasModule.ResetCameraFov(CameraKind.Main);
            AddHandlers();
            EnterCustomization();
        }

        /// <summary>
        /// OnEnable adds the handlers again each time, so removing them here keeps repeated enable
        /// and disable cycles from stacking duplicate subscriptions.
        /// </summary>
        private void OnDisable()
        {
            RemoveHandlers();
        }

        /// <summary>
        /// The predefined and wardrobe subviews share the same back, finish and start handlers, and
        /// both can open the color picker. The mode selector opens either of them. Each line needs
        /// a matching removal in RemoveHandlers.
        /// </summary>
        private void AddHandlers()
        {
            _predefinedAvatarSubview.OnBack += CustomizationBackHandler;
            _predefinedAvatarSubview.OnFinish += FinishWithSave;
            _predefinedAvatarSubview.OnStart += StartHandler;
            _predefinedAvatarSubview.OnWantPickColor += _colorPickerSubview.Show;

            _selectModeSubview.OnBack += SelectModeBackHandler;
            _selectModeSubview.OnWantPredefined += _predefinedAvatarSubview.Show;
            _selectModeSubview.OnWantWardrobe += _wardrobeAvatarSubview.Show;

            _wardrobeAvatarSubview.OnBack += CustomizationBackHandler;
            _wardrobeAvatarSubview.OnFinish += FinishWithSave;
            _wardrobeAvatarSubview.OnStart += StartHandler;
            _wardrobeAvatarSubview.OnWantPickColor += _colorPickerSubview.Show;
        }

        /// <summary>
        /// Going back from a customization subview returns to the mode selector only when draft
        /// avatars are available. Otherwise there is nothing to return to, so the screen closes
        /// without saving.
        /// </summary>
        private void CustomizationBackHandler()
        {
            if (AvatarsModule.AreDraftAvatarsAvailable)
            {
                _selectModeSubview.Show();
            }
            else
            {
                FinishWithoutSave();
            }
        }

        /// <summary>
        /// The roles mask is applied before the first subview is chosen. Example: with drafts
        /// available, the user starts at the mode selector; with none, they go straight to the
        /// predefined subview.
        /// </summary>
        private void EnterCustomization()
        {
            AvatarsModule.ChangePlayerRolesMask(UsersModel.CurrentRolesMask);

            if (AvatarsModule.AreDraftAvatarsAvailable)
            {
                _selectModeSubview.Show();
            }
            else
            {
                _predefinedAvatarSubview.Show();
            }
        }

        /// <summary>
        /// When toSave is true, the customization is serialized by indices and stored on the
        /// current avatar before Hide and ExitCustomizerMode run, so the data is read while still
        /// in customizer mode.
        /// </summary>
        private void Finish(bool toSave)
        {
            if (toSave)
            {
                UsersModel.CurrentAvatar.Bytes = AvatarsModule.SerializeCustomizationByIndices();
            }

            Hide();
            AvatarsModule.ExitCustomizerMode();
        }

        private void FinishWithoutSave()
        {
            Finish(false);
        }

        private void FinishWithSave()
        {
            Finish(true);
        }

        /// <summary>
        /// Mirrors AddHandlers entry for entry. Delegates built from the same method on the same
        /// instance compare equal, so each -= removes what the matching += added.
        /// </summary>
        private void RemoveHandlers()
        {
            _predefinedAvatarSubview.OnBack -= CustomizationBackHandler;
            _predefinedAvatarSubview.OnFinish -= FinishWithSave;
            _predefinedAvatarSubview.OnStart -= StartHandler;
            _predefinedAvatarSubview.OnWantPickColor -= _colorPickerSubview.Show;

            _selectModeSubview.OnBack -= SelectModeBackHandler;
            _selectModeSubview.OnWantPredefined -= _predefinedAvatarSubview.Show;
            _selectModeSubview.OnWantWardrobe -= _wardrobeAvatarSubview.Show;

            _wardrobeAvatarSubview.OnBack -= CustomizationBackHandler;
            _wardrobeAvatarSubview.OnFinish -= FinishWithSave;
            _wardrobeAvatarSubview.OnStart -= StartHandler;
            _wardrobeAvatarSubview.OnWantPickColor -= _colorPickerSubview.Show;
        }

        /// <summary>
        /// Backing out of the mode selector hides it and closes the whole screen, discarding
        /// changes.
        /// </summary>
        private void SelectModeBackHandler()
        {
            _selectModeSubview.Hide();
            FinishWithoutSave();
        }

        /// <summary>
        /// Raised by the predefined or wardrobe subview when editing starts. It hides the mode
        /// selector.
        /// </summary>
        private void StartHandler()
        {
            _selectModeSubview.Hide();
        }

        #endregion
    }
}
