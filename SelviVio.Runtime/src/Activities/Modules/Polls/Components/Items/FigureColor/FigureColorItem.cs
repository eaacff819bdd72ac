/*
 * Draws one figure-colour option: the sprite tinted with the given colour, drawn as a simple image
 * with its aspect ratio kept, and the localized name text switched to teamName used as a
 * localization id.
 */
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;

using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.FigureColor
{
    public class FigureColorItem : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private TextProLocalizer _textName;

        public void Set(Sprite sprite, Color color, string teamName)
        {
            _image.sprite = sprite;
            _image.color = color;
            _image.type = Image.Type.Simple;
            _image.preserveAspect = true;
            _textName.ChangeId(teamName);
        }
    }
}
