using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;

namespace SelviVio.Runtime.Core.Services.PhotonChat.Model.Configs
{
    [Serializable]
    public class ChatConfig
    {
        /// <summary>
        /// Public channels added as visible when the chat service wakes up, in this order.
        /// </summary>
        [SerializeField]
        public List<MetaVisibleChannel> _metaVisibleChannels = new List<MetaVisibleChannel>();

        [SerializeField]
        public bool _addCreateChannelToDropdown = true;
        [SerializeField]
        public bool _addFindPlayerToDropdown = true;
    }

    public class ChatConfigHolder : ConfigHolder<ChatConfig>
    {
    }
}
