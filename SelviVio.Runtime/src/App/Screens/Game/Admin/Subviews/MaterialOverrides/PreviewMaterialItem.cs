/*
 * Shows a thumbnail for a material id. The serialized mode chooses the original or the currently
 * used material, and AdminModule supplies the image. The texture is cleared on disable and fetched
 * again on enable.
 */
using SelviVio.Runtime.App.Modules.Admin;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public sealed class PreviewMaterialItem : MonoBehaviour
    {
        private enum Mode
        {
            Original,
            Used
        }

        [SerializeField] private Mode _mode;
        [SerializeField] private RawImage _rawImage;
        [SerializeField] private bool _reBakeThumbnail;
        private string _id = string.Empty;

        public void Set(string id)
        {
            _id = id;
            // While disabled only the id is stored; OnEnable shows it later.
            if (enabled) UpdateView();
        }

        public void UpdateView()
        {
            var material = _mode switch
            {
                Mode.Original => MaterialOverridesModule.GetOriginalMaterial(_id),
                Mode.Used => MaterialOverridesModule.GetUsedMaterial(_id),
                _ => null
            };

            // If no material is found, the previous texture stays.
            if (material)
                _rawImage.texture = AdminModule.GetThumbnail(material, _reBakeThumbnail);
        }

        private void OnEnable() => UpdateView();
        private void OnDisable() => _rawImage.texture = null;
    }
}
