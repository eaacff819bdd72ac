/*
 * A tutorial page exposes its conditions, its priority and whether it was shown, plus Show and
 * Hide.
 */
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.App.Models.Tutorial.Interfaces
{
    public interface ITutorialPage
    {
        ConditionsContainer Conditions { get; }
        int Priority { get; }
        bool WasShown { get; }

        void Show();
        void Hide();
    }
}
