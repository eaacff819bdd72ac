/*
 * HUD view that keeps the presentation control panel hidden until the presentations module raises
 * OnControlStarted. It subscribes the panel's Show to that event only while the HUD is enabled.
 */
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Subviews {
    public class PresentationsHudSubview : BaseHudSubview {
        [SerializeField]
        private PresentationsTopSubview _presentationsTopSubview;

        protected override void OnEnable() {
            base.OnEnable();
            // The panel is hidden again on every enable, so it opens only through
            // OnControlStarted.
            _presentationsTopSubview.Hide();
            PresentationsModule.OnControlStarted += _presentationsTopSubview.Show;
        }

        protected override void OnDisable() {
            base.OnDisable();
            PresentationsModule.OnControlStarted -= _presentationsTopSubview.Show;
        }
    }
}
