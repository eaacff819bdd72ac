/*
 * Collects child screens once in Init and then shows, hides or swaps them by type. Init must run
 * first, because Screens is null until it does.
 */
using System;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager
{
    public abstract class BaseScreensManager : MonoBehaviour, IScreensManager
    {
        protected BaseScreen[] Screens;
        
        public virtual void Init()
        {
            // Passing true includes inactive screens. Hidden screens are inactive, so they are
            // found too.
            Screens = GetComponentsInChildren<BaseScreen>(true);
        }

        public virtual void HideAll()
        {
            // Skips entries whose objects were destroyed after Init.
            Array.ForEach(Screens, screen =>
            {
                if (screen != null)
                {
                    screen.Hide();
                }
            });
        }
        
        public virtual void Show<T>() where T : BaseScreen => Get<T>().Show();
        public virtual void Hide<T>() where T : BaseScreen => Get<T>().Hide();
        /// <summary>
        /// Hides before showing.
        /// </summary>
        public virtual void Change(BaseScreen from, BaseScreen to)
        {
            from.Hide();
            to.Show();
        }
        public virtual void ChangeTo<T>(BaseScreen from) where T : BaseScreen => Change(from, Get<T>());


        /// <summary>
        /// Returns the first matching screen in hierarchy order, or null if none matches.
        /// Show&lt;T&gt; and Hide&lt;T&gt; then throw NullReferenceException.
        /// </summary>
        protected BaseScreen Get<T>() where T : BaseScreen => Array.Find(Screens, s => s is T) as T;
    }
}
