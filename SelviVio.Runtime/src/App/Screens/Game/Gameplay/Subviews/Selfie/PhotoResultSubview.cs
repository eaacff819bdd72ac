/*
 * Shows a captured photo fitted into the raw image and prepares the inherited file saver with that
 * photo, so a successful save announces the photo-saved message.
 */
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie
{
    public class PhotoResultSubview : BaseResultSubview
    {
        protected override string MessageId => LocalizationId.SlfPhotoSaved;

        public void Show(Texture2D photo)
        {
            Show();
            _rawImageFitter.SetTexture(photo);
            MediaFileUtil.PrepareSaver(_fileSaver, photo);
        }
    }
}
