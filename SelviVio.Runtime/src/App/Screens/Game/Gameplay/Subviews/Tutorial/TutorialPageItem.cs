/*
 * Makes a scene object a tutorial page. On Awake it hides its content, copies its serialized
 * condition container and priority into the page properties, and registers with the tutorial
 * model; OnDestroy unregisters it. The model then shows and hides the page through the interface.
 */
using SelviVio.Runtime.App.Models.Tutorial;
using SelviVio.Runtime.App.Models.Tutorial.Interfaces;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Tutorial
{
    [RequireComponent(typeof(ConditionsContainer))]
    public sealed class TutorialPageItem : MonoBehaviour, ITutorialPage
    {
        [SerializeField] private ConditionsContainer _conditionsContainer;
        [SerializeField] private GameObject _gameObjectContent;
        [SerializeField] private int _priority = 100;

        public ConditionsContainer Conditions { get; private set; }
        public int Priority { get; private set; }
        /// <summary>
        /// Set on the first Show and never cleared after Awake, so hiding a page leaves it true.
        /// </summary>
        public bool WasShown { get; private set; }

        /// <summary>
        /// Explicit implementations, so Show and Hide can only be called through ITutorialPage.
        /// </summary>
        void ITutorialPage.Show()
        {
            _gameObjectContent.SetActive(true);
            WasShown = true;
        }

        void ITutorialPage.Hide()
        {
            _gameObjectContent.SetActive(false);
        }

        private void Awake()
        {
            _gameObjectContent.SetActive(false);
            Conditions = _conditionsContainer;
            Priority = _priority;
            WasShown = false;
            TutorialModel.RegisterPage(this);
        }

        private void OnDestroy()
        {
            TutorialModel.UnregisterPage(this);
        }
    }
}
