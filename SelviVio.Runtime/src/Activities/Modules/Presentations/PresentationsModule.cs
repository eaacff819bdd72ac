/*
 * Keeps the slide list of each loaded presentation in a static dictionary keyed by activity id.
 * The load and finish handlers add, replace or remove an entry and then raise OnStateChanged.
 * StartPresentationControl raises OnControlStarted with one loaded activity id, and does nothing
 * when no presentation is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Presentations
{
    public class PresentationsModule : BaseActivitiesModule<PresentationsModule>
    {
        /// <summary>
        /// Both events start with a no-op handler, so raising them with no outside subscribers
        /// still has something to call.
        /// </summary>
        public static event Action<int> OnControlStarted = _ => { };
        public static event Action OnStateChanged = () => { };
        
        private static readonly Dictionary<int, List<string>> SlidesByActivityId = new Dictionary<int, List<string>>();

        public static List<string> GetSlidesOrNull(int activityId)
        {
            return CollectionsUtil.GetOrNull(activityId, SlidesByActivityId);
        }
        
        public static void HandlePresentationLoaded(int activityId, List<string> slides)
        {
            // Loading the same activity id again replaces its slide list without throwing.
            SlidesByActivityId[activityId] = slides;
            OnStateChanged?.Invoke();
        }

        public static void HandlePresentationFinished(int activityId)
        {
            SlidesByActivityId.Remove(activityId);
            OnStateChanged?.Invoke();
        }

        public static bool IsAnyLoaded()
        {
            return SlidesByActivityId.Count > 0;
        }

        public static bool IsLoaded(int activityId)
        {
            return SlidesByActivityId.ContainsKey(activityId);
        }

        public static void StartPresentationControl()
        {
            if (IsAnyLoaded())
            {
                // Last() takes whichever key the dictionary enumerates last, so with several
                // presentations loaded only that one activity gets control.
                int actionId = SlidesByActivityId.Keys.Last();
                OnControlStarted(actionId);
            }
        }
    }
}
