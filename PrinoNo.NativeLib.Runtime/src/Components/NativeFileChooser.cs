/*
 * Starts a native file pick when its button is tapped and passes the chosen path to OnChosen
 * subscribers. The file kind and the dialog message come from serialized fields or from
 * SetMessage.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.NativeLib.Runtime.Model.Enumerations;

namespace PrinoNo.NativeLib.Runtime.Components
{
    [RequireComponent(typeof(Button))]
    public sealed class NativeFileChooser : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null delegate.
        /// </summary>
        public event Action<string> OnChosen = _ => { };

        [SerializeField]
        private Button _button;

        [SerializeField]
        private NativeFileKind _fileKind;

        [SerializeField]
        private string _message = "...";

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // Web builds start the pick on pointer down and other builds on click. Each handler
            // checks the opposite condition, so one tap starts only one pick.
            if (ApplicationUtil.IsWebBuild)
            {
                HandleTap();
            }
        }

        public void SetMessage(string value)
        {
            _message = value;
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(ButtonHandler);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(ButtonHandler);
        }

        private void ButtonHandler()
        {
            if (!ApplicationUtil.IsWebBuild)
            {
                HandleTap();
            }
        }

        private void HandleTap()
        {
            // OnChosen.Invoke binds the handlers subscribed at this moment, so handlers added
            // later miss this result.
            NativeWrapper.ChooseFile(_fileKind, _message, OnChosen.Invoke);
        }
    }
}
