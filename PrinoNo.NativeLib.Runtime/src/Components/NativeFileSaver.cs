/*
 * Saves either an in-memory byte array or an existing file to a target path through NativeWrapper
 * when the attached Button is pressed, then reports the bool outcome through OnResult. On web
 * builds the save runs from the pointer-down event. Elsewhere it runs from the click listener that
 * OnEnable adds and OnDisable removes. Call Set before a press, because OnDisable clears the
 * stored source and target.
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
    public sealed class NativeFileSaver : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private NativeFileKind _fileKind;
        /// <summary>
        /// Empty rather than null, so HandleTap can read Length before any Set call.
        /// </summary>
        private byte[] _bytes = Array.Empty<byte>();
        private string _pathOriginal = string.Empty;
        private string _pathToSave = string.Empty;

        /// <summary>
        /// Starts as a no-op handler, so the delegate handed to NativeWrapper is never null even
        /// with no subscribers.
        /// </summary>
        public event Action<bool> OnResult = static _ => { };
        
        /// <summary>
        /// Web builds save here on pointer-down, and ButtonHandler skips web builds, so one press
        /// saves only once.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (ApplicationUtil.IsWebBuild)
            {
                HandleTap();
            }
        }

        /// <summary>
        /// Clears the path source, so the byte array becomes the only source.
        /// </summary>
        public void Set(byte[] bytes, string pathToSave)
        {
            _bytes = bytes;
            _pathOriginal = string.Empty;
            _pathToSave = pathToSave;
        }

        public void Set(string pathOriginal, string pathToSave)
        {
            _bytes = Array.Empty<byte>();
            _pathOriginal = pathOriginal;
            _pathToSave = pathToSave;
        }
        
        private void OnEnable()
        {
            _button.onClick.AddListener(ButtonHandler);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(ButtonHandler);
            _bytes = Array.Empty<byte>();
            _pathOriginal = string.Empty;
            _pathToSave = string.Empty;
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
            // Bytes are checked first. With neither bytes nor a path, nothing is saved and
            // OnResult is not raised.
            if (_bytes.Length > 0)
            {
                NativeWrapper.SaveFile(_fileKind, _bytes, _pathToSave, OnResult);
            }
            else if (_pathOriginal?.Length > 0)
            {
                NativeWrapper.SaveFile(_fileKind, _pathOriginal, _pathToSave, OnResult);
            }
        }
    }
}
