/*
 * Base for result subviews that close through a cancel button or after the native file saver
 * reports back. A successful save with a non-empty message id first shows that message and passes
 * Hide to it as its callback.
 */
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.NativeLib.Runtime.Components;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie
{
    public abstract class BaseResultSubview : BaseTopSubview
    {
        [SerializeField] protected Button _buttonCancel;
        [SerializeField] protected NativeFileSaver _fileSaver;
        [SerializeField] protected RawImageFitter _rawImageFitter;

        protected abstract string MessageId { get; }

        /// <summary>
        /// Listeners are added here and removed in OnDisable, so an inactive subview ignores save
        /// results and cancel clicks.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            _buttonCancel.onClick.AddListener(Hide);
            _fileSaver.OnResult += SaverResultHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _buttonCancel.onClick.RemoveListener(Hide);
            _fileSaver.OnResult -= SaverResultHandler;
        }

        private void SaverResultHandler(bool result)
        {
            string messageId = MessageId;

            // A failed save, or a subclass whose MessageId is empty, hides at once without a
            // message.
            if (result && messageId.Length > 0)
            {
                Message.Show(messageId, "cmn.Cool", Hide);
            }
            else
            {
                Hide();
            }
        }
    }
}
