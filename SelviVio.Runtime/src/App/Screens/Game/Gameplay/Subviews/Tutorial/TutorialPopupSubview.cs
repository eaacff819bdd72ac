/*
 * Shows the tutorial model's pages in a popup and steps through them with next and previous
 * buttons. Enabling resets the model's page and shows it, and disabling hides the shown page. The
 * model can ask for a redraw through OnWantShowPage, which stays subscribed from Start to
 * OnDestroy even while the popup is hidden.
 */
using SelviVio.Runtime.App.Models.Tutorial;
using SelviVio.Runtime.App.Models.Tutorial.Interfaces;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Tutorial
{
    public sealed class TutorialPopupSubview : BasePopupSubview
    {
        [SerializeField] private Button _buttonClose;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonPrev;
        [SerializeField] private Button _buttonNextBig;
        [SerializeField] private BaseTextLocalizer _textStep;

        /// <summary>
        /// Remembered so the previous page can be hidden before the next one is shown; hiding does
        /// not clear the reference.
        /// </summary>
        private ITutorialPage _currentShownPage;

        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
            ResetAndShowCurrentPage();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
            HideCurrentShownPage();
        }

        /// <summary>
        /// On the first enable OnEnable runs before Start, so the page is reset and shown twice.
        /// </summary>
        private void Start()
        {
            TutorialModel.OnWantShowPage += ShowCurrentPage;
            ResetAndShowCurrentPage();
        }

        private void OnDestroy()
        {
            TutorialModel.OnWantShowPage -= ShowCurrentPage;
        }

        private void AddHandlers()
        {
            _buttonClose.onClick.AddListener(Hide);
            _buttonNext.onClick.AddListener(GoNext);
            _buttonNextBig.onClick.AddListener(GoNext);
            _buttonPrev.onClick.AddListener(GoPrev);
        }

        private void RemoveHandlers()
        {
            _buttonClose.onClick.RemoveListener(Hide);
            _buttonNext.onClick.RemoveListener(GoNext);
            _buttonNextBig.onClick.RemoveListener(GoNext);
            _buttonPrev.onClick.RemoveListener(GoPrev);
        }

        private void GoNext()
        {
            // With no next page, next acts as finish: _buttonNextBig is never hidden by
            // ShowCurrentPage, so on the last page it closes the popup.
            if (TutorialModel.CanGoNext)
            {
                TutorialModel.GoNextPage();
                ShowCurrentPage();
            }
            else
            {
                Hide();
            }
        }

        private void GoPrev()
        {
            // Likewise, previous on the first page closes the popup, though _buttonPrev itself is
            // hidden there.
            if (TutorialModel.CanGoPrev)
            {
                TutorialModel.GoPrevPage();
                ShowCurrentPage();
            }
            else
            {
                Hide();
            }
        }

        private void ShowCurrentPage()
        {
            HideCurrentShownPage();
            
            _buttonNext.gameObject.SetActive(TutorialModel.CanGoNext);
            _buttonPrev.gameObject.SetActive(TutorialModel.CanGoPrev);
            // Step numbers are one-based: CurrentIndex 0 with MaxIndex 2 passes 1 and 3.
            _textStep.ChangeId("ttrl.Step0of1", TutorialModel.CurrentIndex + 1, TutorialModel.MaxIndex + 1);

            _currentShownPage = TutorialModel.CurrentPage;
            // A null current page leaves nothing shown.
            _currentShownPage?.Show();
        }

        private void HideCurrentShownPage()
        {
            _currentShownPage?.Hide();
        }

        private void ResetAndShowCurrentPage()
        {
            TutorialModel.ResetPage();
            ShowCurrentPage();
        }
    }
}
