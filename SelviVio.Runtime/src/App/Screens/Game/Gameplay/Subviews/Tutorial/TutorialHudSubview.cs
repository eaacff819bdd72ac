/*
 * Opens the tutorial popup from either its button or the T key, by activating the popup's game
 * object.
 */
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Tutorial
{
    public class TutorialHudSubview : BaseHudSubview
    {
        [SerializeField] private Button _buttonTutorial;
        [SerializeField] private TutorialPopupSubview _tutorialPopupSubview;

        protected override void Awake()
        {
            base.Awake();
            // Added once in Awake and never removed, so the button stays bound for the object's
            // whole lifetime.
            _buttonTutorial.onClick.AddListener(HandleTutorial);
        }

        protected override void ProcessKeysInput()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                HandleTutorial();
            }
        }

        private void HandleTutorial()
        {
            _tutorialPopupSubview.gameObject.SetActive(true);
        }
    }
}
