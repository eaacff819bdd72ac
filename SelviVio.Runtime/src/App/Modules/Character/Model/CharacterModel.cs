/*
 * Holds a global applause counter and raises OnNumApplauseChanged after every increment or
 * decrement; the count is not clamped, so it can drop below zero.
 */
namespace SelviVio.Runtime.App.Modules.Character.Model
{
    public static class CharacterModel
    {
        public static event System.Action OnNumApplauseChanged = () => { };

        public static int NumApplause { get; private set; }

        public static void IncrementNumApplause()
        {
            NumApplause++;
            OnNumApplauseChanged();
        }

        public static void DecrementNumApplause()
        {
            NumApplause--;
            OnNumApplauseChanged();
        }
    }
}
