/*
 * Publishes the scene's popup instances through static properties, so other code can reach them
 * without a scene reference. Awake copies each serialized field into its matching static property.
 * The properties stay null until this component has woken, and a later instance's Awake overwrites
 * the values set by an earlier one.
 */
using System;
using SelviVio.Runtime.App.Subviews.Popups.Confirm;
using SelviVio.Runtime.App.Subviews.Popups.CropTexture;
using SelviVio.Runtime.App.Subviews.Popups.Dialog;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.App.Subviews.Popups.Message;
using SelviVio.Runtime.App.Subviews.Popups.NativeBrowsing;
using SelviVio.Runtime.App.Subviews.Popups.WebCam;
using UnityEngine;

namespace SelviVio.Runtime.App.Subviews.Popups
{
    public class BasicPopups : MonoBehaviour
    {
        [SerializeField] private ConfirmPopupSubview[] _confirmPopups = Array.Empty<ConfirmPopupSubview>();
        [SerializeField] private CropTexturePopupSubview _cropTexturePopup;
        [SerializeField] private DialogPopupSubview _dialogPopup;
        [SerializeField] private LoadingPopupSubview _loadingPopup;
        [SerializeField] private MessagePopupSubview _messagePopup;
        [SerializeField] private NativeBrowsingPopupSubview _nativeBrowsingPopup;
        [SerializeField] private WebCamPopupSubview _webCamPopup;

        /// <summary>
        /// Holds the same array object that was assigned in the Inspector; assigning the field
        /// copies the reference, not the elements.
        /// </summary>
        public static ConfirmPopupSubview[] Confirms { get; private set; }
        /// <summary>
        /// Reads element 0 on every access. It throws when the array is empty, which is the field's
        /// default when nothing is assigned.
        /// </summary>
        public static ConfirmPopupSubview Confirm => Confirms[0];
        public static CropTexturePopupSubview CropTexture { get; private set; }
        public static DialogPopupSubview Dialog { get; private set; }
        public static LoadingPopupSubview Loading { get; private set; }
        public static MessagePopupSubview Message { get; private set; }
        public static NativeBrowsingPopupSubview NativeBrowsing { get; private set; }
        public static WebCamPopupSubview WebCam { get; private set; }

        private void Awake()
        {
            Confirms = _confirmPopups;
            CropTexture = _cropTexturePopup;
            Dialog = _dialogPopup;
            Loading = _loadingPopup;
            Message = _messagePopup;
            NativeBrowsing = _nativeBrowsingPopup;
            WebCam = _webCamPopup;
        }
    }
}
