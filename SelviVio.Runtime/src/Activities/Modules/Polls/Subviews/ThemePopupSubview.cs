/*
 * Popup that shows a theme's title and text, both given as localization ids, and closes when OK is
 * pressed.
 */
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews
{
    public class ThemePopupSubview : BasePopupSubview
    {
        [SerializeField] private Button               _buttonOk;
        [SerializeField] protected BaseTextLocalizer  _textTitle;
        [SerializeField] protected BaseTextLocalizer  _textTheme;
        
        /// <summary>
        /// Sets both texts before Show so the popup opens with them already in place.
        /// </summary>
        public   void Show(ThemeData themeData)
        {
            _textTitle.ChangeId(themeData.Title);
            _textTheme.ChangeId(themeData.Theme);
            Show();
        }
        
        protected override void Awake()
        {
            // The OK button only hides the popup; the texts stay until the next Show call.
            _buttonOk.onClick.AddListener(Hide);
        }
    }
}
