/*
 * Base list item for a user entry. It shows the user's badge name and info when a badge exists for
 * the id, or the raw id with a placeholder otherwise, and reports clicks with that id. Set binds
 * the id and callback, and the button listener added in Awake forwards to whatever callback Set
 * stored. Subclasses supply UpdateView and can use a StringBuilder shared by all items.
 */
using System;
using System.Text;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Models.Users;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Components
{
    public abstract class BaseUserItem : MonoBehaviour
    {
        #region Constants
        private const string UnknownInfo = "(User not in game, or unknown info)";
        #endregion

        #region Properties
        public int UserId { private set; get; }
        #endregion
        
        #region Protected Variables
        /// <summary>
        /// Because it is static, one builder serves every item of every subclass, and its contents
        /// carry over between uses unless cleared.
        /// </summary>
        protected static readonly StringBuilder StringBuilder = new StringBuilder();
        #endregion

        #region Private Variables
        [SerializeField]
        private Button _button;
        [SerializeField]
        private LoadingHelperUI _loadingHelper;
        [SerializeField]
        private TMP_Text _textInfo;
        [SerializeField]
        private TMP_Text _textName;
        private Action<int> _onClicked;
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces any earlier callback and id, so an item can be rebound. Example: for id 42 with
        /// no badge, the name shows "42" and the info shows the placeholder text.
        /// </summary>
        public void Set(int userId, Action<int> onClicked)
        {
            _onClicked = onClicked;
            UserId = userId;

            var hasSessionData = UsersModel.ContainsBadge(userId);
            if (hasSessionData)
            {
                BadgeUtil.Set(userId, _textName, _textInfo, false, _loadingHelper);
            }
            else
            {
                _textName.text = userId.ToString();
                _textInfo.text = UnknownInfo;
            }
        }
        public abstract void UpdateView();
        #endregion
        
        #region Private Methods
        /// <summary>
        /// The listener is added once per object. Before Set runs, clicks do nothing because
        /// _onClicked is still null.
        /// </summary>
        private void Awake()
        {
            _button.onClick.AddListener(ButtonHandler);
        }
        private void ButtonHandler()
        {
            _onClicked?.Invoke(UserId);
        }
        #endregion
    }
}
