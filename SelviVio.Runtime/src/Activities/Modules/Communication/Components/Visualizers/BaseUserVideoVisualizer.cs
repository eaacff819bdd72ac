/*
 * A base for a single video tile that can label the tile with the user's badge name. Subclasses
 * override Set to draw the video and call the base so the label stays in step.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers
{
    public abstract class BaseUserVideoVisualizer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gameObjectName;
        [SerializeField]
        private TMP_Text _textName;
        [SerializeField]
        private TMP_Text _textNameInitials;
        [SerializeField]
        private bool _toSetName;
        /// <summary>
        /// These are the video kinds for which the label may appear. An empty list means the label
        /// never shows.
        /// </summary>
        [SerializeField]
        private List<UserVideoKind> _videoKindsToSetName = new List<UserVideoKind>();

        public virtual void Set(UserVideo data)
        {
            if (_toSetName)
            {
                SetName(data);
            }
        }

        private void SetName(UserVideo data)
        {
            bool containsBadge = UsersModel.ContainsBadge(data.UserId);
            bool containsKind = _videoKindsToSetName.Contains(data.VideoKind);

            // The label needs both a badge for the user and a listed kind. Otherwise it is hidden,
            // so a tile set again for another user does not keep the previous name.
            if (containsBadge && containsKind)
            {
                BadgeUtil.Set(data.UserId, _textName, null, false);
                BadgeUtil.Set(data.UserId, _textNameInitials, null, true);

                _gameObjectName.SetActive(true);
            }
            else
            {
                _gameObjectName.SetActive(false);
            }
        }
    }
}
