/*
 * Popup that turns the app window into a floating panel during screen sharing, sized from
 * FloatingWindowConfig. Enabling hooks the three buttons and the user-videos event, then switches
 * to the default mode. Disabling unhooks them and switches floating off. In default mode the
 * window height adds the panel, the titlebar and one slot per basic and screen video of the
 * serialized kind, and the native window level is raised after a delay. Minimal mode uses the
 * config's fixed width and ratio. Video changes resize only while in default mode.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Model.Configs;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.AssFramework.Runtime.App.Modules.Window.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Broadcast
{
    public class FloatingScreenShareSubview : BasePopupSubview
    {
        /// <summary>
        /// BringToFront checks the mode again after this delay, so switching to minimal in the
        /// meantime skips the raise.
        /// </summary>
        private const float DelayBringToFront = 2f;

        [SerializeField]
        private Button _buttonDefault;

        [SerializeField]
        private Button _buttonHide;

        [SerializeField]
        private Button _buttonMinimal;

        [SerializeField]
        private CommunicationKind _communicationKind;

        [SerializeField]
        private GameObject _containerDefault;

        [SerializeField]
        private GameObject _containerMinimal;

        protected override bool UseEscapeForHide => false;

        private static FloatingWindowConfig Config => ConfigModule.GetConfig<FloatingWindowConfig>();

        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
            // Handlers are added first so the buttons and video events work as soon as the default
            // layout is applied.
            SwitchToDefault();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
            // Floating mode is reset to None whenever the popup is disabled, whatever mode it was
            // in.
            WindowModule.SwitchFloating(FloatingMode.None);
        }

        private static void IncrementCalculationHeight(UserVideo video, float width, ref float height)
        {
            var texture = video.Texture;
            // The slot height follows the texture's height-to-width ratio; a null texture counts
            // as square. Example: width 288 and a 1280×720 texture give 288 × 720 / 1280 = 162.
            var videoHeight = width * ( texture != null ? texture.height * 1f / texture.width : 1f );
            height += videoHeight;
        }

        private static void BringToFront()
        {
            if (WindowModule.FloatingMode != FloatingMode.Default)
            {
                return;
            }

            NativeWrapper.SetWindowLevel(WindowLevel.Floating);
        }

        private void AddHandlers()
        {
            _buttonDefault.onClick.AddListener(SwitchToDefault);
            _buttonHide.onClick.AddListener(Hide);
            _buttonMinimal.onClick.AddListener(SwitchToMinimal);
            CommunicationModel.OnUserVideosChanged += UserVideosHandler;
        }

        private void RemoveHandlers()
        {
            _buttonDefault.onClick.RemoveListener(SwitchToDefault);
            _buttonHide.onClick.RemoveListener(Hide);
            _buttonMinimal.onClick.RemoveListener(SwitchToMinimal);
            CommunicationModel.OnUserVideosChanged -= UserVideosHandler;
        }

        private void SwitchToDefault()
        {
            var resolution = CalculateResolution();
            // The computed pixel size is passed as the aspect ratio argument, in the place where
            // SwitchToMinimal passes a config ratio.
            SwitchTo(FloatingMode.Default, Config._defaultWidth, resolution);
            // Each switch to default schedules a new raise, including switches caused by video
            // changes.
            CoroutinesUtil.CallAfter(DelayBringToFront, this, BringToFront);
        }

        private void SwitchToMinimal()
        {
            SwitchTo(FloatingMode.Minimal, Config._minimalWidth, Config._minimalAspectRatio);
        }

        private void SwitchTo(FloatingMode mode, float width, Vector2 aspectRatio)
        {
            var resolution = WindowModule.GetDisplayResolution(width, aspectRatio);
            WindowModule.SwitchFloating(mode, resolution);
            _containerDefault.SetActive(mode == FloatingMode.Default);
            _containerMinimal.SetActive(mode == FloatingMode.Minimal);
        }

        private void UserVideosHandler()
        {
            if (WindowModule.FloatingMode != FloatingMode.Default)
            {
                return;
            }

            // Resizing waits three frames and is skipped outside default mode, so a minimal window
            // keeps its size when videos change.
            CoroutinesUtil.CallAfterFrames(this, SwitchToDefault, 3);
        }

        private Vector2Int CalculateResolution()
        {
            var fullHD = WindowModule.GetDisplayResolution();
            var width = Config._defaultWidth * fullHD.x;
            // Example: 0.15 × 1920 = 288 wide; 288 × 40 / 300 + 10 = 48.4 tall. One 1280×720 video
            // adds 162 for 210.4, which the integer casts truncate to 288×210.
            var height = width * Config._defaultPanelAspectRatio.y / Config._defaultPanelAspectRatio.x
                       + Config._titlebarHeight;
            IncrementCalculationHeight(UserVideoKind.Basic, width, ref height);
            IncrementCalculationHeight(UserVideoKind.Screen, width, ref height);
            return new Vector2Int(( int )width, ( int )height);
        }

        private void IncrementCalculationHeight(UserVideoKind videoKind, float width, ref float height)
        {
            // Only videos of the serialized _communicationKind count toward the height.
            var videos = CommunicationModel.GetUserVideos(_communicationKind, videoKind);
            foreach (var video in videos)
            {
                IncrementCalculationHeight(video, width, ref height);
            }
        }
    }
}
