/*
 * A clickable picture choice. Set shows a sprite tinted by a color and stores its index and
 * handler. Each click then reports that index to the handler until TurnOffInteract disables the
 * button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common
{
    public class PictureAnswerItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Button _button;

        private Action<int> _handler = (int _) => { };

        public int Index { get; private set; }

        public void Set(Sprite sprite, Color color, int index, Action<int> handler)
        {
            Index = index;
            _image.sprite = sprite;
            _image.color = color;
            // The Simple type with preserved aspect keeps sprites of any shape undistorted inside
            // the image rect.
            _image.type = Image.Type.Simple;
            _image.preserveAspect = true;
            _button.interactable = true;
            _handler = handler;
        }

        public void TurnOffInteract()
        {
            _button.interactable = false;
        }

        private void Awake()
        {
            _button.onClick.AddListener(ButtonClickHandler);
        }

        private void ButtonClickHandler()
        {
            // The null check covers a null handler passed to Set.
            _handler?.Invoke(Index);
        }
    }
}
