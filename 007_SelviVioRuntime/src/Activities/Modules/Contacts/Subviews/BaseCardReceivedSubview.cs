using System;
using UnityEngine;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Features.MVP.SubviewModule;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Subviews.Models;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.MediaModule;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    /// <summary>
    /// Base for popups that show a received card. CardType tells which card type a subclass
    /// handles.
    /// </summary>
    public abstract class BaseCardReceivedSubview : BasePopupSubview
    {
        public abstract Type CardType { get; }
        public abstract void Show(int userId, Texture2D texture);
    }
}
