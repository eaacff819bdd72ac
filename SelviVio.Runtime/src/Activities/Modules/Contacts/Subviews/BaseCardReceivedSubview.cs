/*
 * Shows a popup with a card image that another user sent. The non-generic base exposes the card
 * type and a Show entry point. The generic subclass answers with typeof(T) and fills in the
 * message, the image and the file saver. Show opens the popup, puts the sender's name into the
 * localized received message, displays the texture and hands it to the saver. While the popup is
 * enabled, both the cancel button and the saver's result close it. A successful save also shows a
 * confirmation message. Handlers are added in OnEnable and removed in OnDisable, so each
 * enable/disable cycle leaves no extra subscription behind.
 */
using System;
using UnityEngine;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Activities.Modules.Contacts.Model;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.App.Subviews.Popups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using UnityEngine.UI;
using PrinoNo.NativeLib.Runtime.Components;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    /// <summary>
    /// Gives code a type it can hold and call (CardType, Show) without knowing the generic card
    /// data type.
    /// </summary>
    public abstract class BaseCardReceivedSubview : BasePopupSubview
    {
        public abstract Type CardType { get; }
        public abstract void Show(int userId, Texture2D texture);
    }

    public abstract class BaseCardReceivedSubview<T> : BaseCardReceivedSubview where T : BaseCardData, new()
    {
        public override Type CardType => typeof(T);

        protected abstract string ReceivedMessageId { get; }
        protected abstract string SavedMessageId { get; }
        
        /// <summary>
        /// Opens the popup first, then fills in its content: the sender's name goes into the
        /// received message, and the same texture feeds both the on-screen image and the saver.
        /// </summary>
        public override void Show(int userId, Texture2D texture)
        {
            Show();
            
            var userName = UsersModel.GetName(userId);
            
            _textMessage.ChangeId(ReceivedMessageId, userName);
            
            _rawImageFitter.SetTexture(texture);

            MediaFileUtil.PrepareSaver(_fileSaver, texture);
        }
        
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

        /// <summary>
        /// The popup is hidden whatever the save outcome was. The confirmation appears only when
        /// the save succeeded and SavedMessageId is non-empty, so a subclass returning "" turns the
        /// confirmation off.
        /// </summary>
        private void SaverResultHandler(bool result)
        {
            Hide();

            if (result && SavedMessageId.Length > 0)
            {
                BasicPopups.Message.Show(SavedMessageId, "cmn.Cool");
            }
        }
 
        [SerializeField] private Button _buttonCancel = default;
        [SerializeField] private NativeFileSaver _fileSaver = default;
        [SerializeField] private PrinoNo.UILib.Runtime.Components.Helpers.RawImageFitter _rawImageFitter = default;
        [SerializeField] private SelviVio.Runtime.Core.Modules.Localization.Components.Localizers.BaseTextLocalizer _textMessage = default;
    }
}
