using System;
using UnityEngine;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Data
{
    /// <summary>
    /// Description of a public visible channel; the shown name id is also its localization id.
    /// </summary>
    [Serializable]
    public class MetaVisibleChannel
    {
        [SerializeField]
        public string _shownNameId;

        /// <summary>
        /// A permanent channel stays subscribed even when it is not selected.
        /// </summary>
        [SerializeField]
        public bool _isPermanent = true;

        [SerializeField]
        public bool _isSpecial;
    }
}
