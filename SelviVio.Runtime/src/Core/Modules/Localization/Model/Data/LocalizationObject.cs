/*
 * A content asset that feeds its TSV text asset into the localization module when its content base
 * calls HandleLoaded. The module skips an asset it has already loaded.
 */
using SelviVio.Runtime.Core.Modules.Localization;
using PrinoNo.AddressablesLib.Runtime.Model.Data;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Localization.Model.Data
{
    [CreateAssetMenu(fileName = "Localization.asset", menuName = "selviVio/Localization")]
    public class LocalizationObject : BaseContentObject
    {
        [SerializeField]
        private TextAsset _textAsset;
        
        public override void HandleLoaded()
        {
            LocalizationModule.AddLocalization(_textAsset);
        }
    }
}
