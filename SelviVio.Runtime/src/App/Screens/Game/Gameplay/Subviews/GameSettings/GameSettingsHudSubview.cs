/*
 * Keeps a HUD volume slider and the stored video volume in step, and opens the game settings panel
 * from a button or the G key. Keyboard volume changes are written to the slider's value, so they
 * fire onValueChanged and reach LocalModel the same way a drag does.
 */
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.GameSettings
{
    public class GameSettingsHudSubview : BaseHudSubview
    {
        [SerializeField] private Button _buttonSettings;
        [SerializeField] private Slider _sliderVolume;
        [SerializeField] private float _volumeStep = 0.1f;

        [SerializeField] private GameSettingsTopSubview _gameSettingsTopSubview;

        protected override void Awake()
        {
            base.Awake();
            
            // The stored volume is applied before the listener is added, so this first sync does
            // not call ChangeVideosVolume.
            _sliderVolume.value = LocalModel.VideosVolume;
            
            _buttonSettings.onClick.AddListener(_gameSettingsTopSubview.Show);
            _sliderVolume.onValueChanged.AddListener(LocalModel.ChangeVideosVolume);
        }

        protected override void ProcessKeysInput()
        {
            ProcessKeyGameSettings();
            ProcessKeysVolume();
        }

        private void ProcessKeyGameSettings()
        {
            if (Input.GetKeyDown(KeyCode.G))
                _gameSettingsTopSubview.Show();
        }
        
        private void ProcessKeysVolume()
        {
            // While the slider is not interactable, the volume keys are ignored too.
            if (_sliderVolume.interactable)
            {
                // Equals is checked as well as Plus, so the unshifted "=" key also raises the
                // volume.
                if (Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.Plus))
                {
                    // The result is clamped to 0..1: for example, 0.95 + 0.1 gives 1.05, which
                    // becomes 1.
                    _sliderVolume.value = Mathf.Clamp01(_sliderVolume.value + _volumeStep);
                }
                
                if (Input.GetKeyDown(KeyCode.Minus))
                {
                    _sliderVolume.value = Mathf.Clamp01(_sliderVolume.value - _volumeStep);
                }
            }
        }
    }
}
