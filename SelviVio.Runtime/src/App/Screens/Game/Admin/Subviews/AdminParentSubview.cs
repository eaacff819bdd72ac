/*
 * Hosts the admin subviews. Each registered child has its activation button moved into a shared
 * container and starts hidden. A stand-by object is shown whenever no subview is open. Clicking a
 * button shows its subview and hides the stand-by object, and the subview's OnHide brings the
 * stand-by object back.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews
{
    public class AdminParentSubview : BaseMiddleSubview
    {
        [SerializeField] private Transform _containerActivateButtons;
        [SerializeField] private GameObject _gameObjectStandBy;

        private readonly List<BaseAdminSubview> _adminSubviews = new List<BaseAdminSubview>();

        public void Register(BaseAdminSubview subview)
        {
            // Both this Start and each child's own Start call Register, so this guard keeps one
            // button listener and one OnHide subscription per subview.
            if (!_adminSubviews.Contains(subview))
            {
                subview.InitActivateButton(_containerActivateButtons, HideStandBy);
                subview.Hide();
                subview.OnHide += ShowStandBy;

                _adminSubviews.Add(subview);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ShowStandBy();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            HideSubviews();
        }

        private void Start()
        {
            // Passing true includes inactive children, which matters because registered subviews
            // are hidden.
            BaseAdminSubview[] subviews = GetComponentsInChildren<BaseAdminSubview>(true);

            foreach (BaseAdminSubview subview in subviews)
            {
                Register(subview);
            }
        }

        private void ShowStandBy()
        {
            _gameObjectStandBy.SetActive(true);
        }

        private void HideStandBy()
        {
            _gameObjectStandBy.SetActive(false);
        }

        private void HideSubviews()
        {
            foreach (BaseAdminSubview s in _adminSubviews)
            {
                s.Hide();
            }
        }
    }
}
