/*
 * Keeps registered tutorial pages sorted by priority and filters them into those whose conditions
 * currently hold. Whenever a page registers or its conditions change, the index jumps to the first
 * available page not yet shown and listeners are asked to show a page. Navigation only moves the
 * index; callers check CanGoNext and CanGoPrev.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Models.Tutorial.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.App.Models.Tutorial
{
	public static class TutorialModel
	{
		public static event Action OnWantShowPage = () => {};

		private static readonly Comparison<ITutorialPage> Comparison = (x, y) => x.Priority.CompareTo(y.Priority);
		private static readonly Predicate<ITutorialPage> IsNotYetShown = x => !x.WasShown;
		private static readonly List<ITutorialPage> Pages = new List<ITutorialPage>();
		private static readonly List<ITutorialPage> AvailablePages = new List<ITutorialPage>();
		/// <summary>
		/// A deferred LINQ query over Pages, re-evaluated each time it is enumerated, so it follows
		/// later registrations and condition changes.
		/// </summary>
		private static readonly IEnumerable<ITutorialPage> AvailablePagesLinq = Pages.Where(p => p.Conditions.AreRespected);

		public static int MaxIndex => AvailablePages.Count - 1;
		public static int CurrentIndex { get; private set; }
		public static ITutorialPage CurrentPage => HasCurrentPage ? AvailablePages[CurrentIndex] : null;
		public static bool CanGoNext => CurrentIndex < MaxIndex && CurrentIndex >= 0;
		public static bool CanGoPrev => CurrentIndex > 0;
		private static bool HasCurrentPage => AvailablePages.HasElementAt(CurrentIndex);
		
		public static void RegisterPage(ITutorialPage page)
		{
			Pages.Add(page);
			Pages.Sort(Comparison);
			
			page.Conditions.OnStateChanged += UpdateAvailablePages;
			
			UpdateAvailablePages();
		}

		public static void UnregisterPage(ITutorialPage page)
		{
			Pages.Remove(page);
			
			// Unregistering does not rebuild the available pages, so a removed page can stay there
			// until the next update.
			page.Conditions.OnStateChanged -= UpdateAvailablePages;
		}
		
		public static void GoNextPage()
		{
			CurrentIndex += 1;
		}

		public static void GoPrevPage()
		{
			CurrentIndex -= 1;
		}

		public static void ResetPage()
		{
			CurrentIndex = 0;
		}
		
		private static void UpdateAvailablePages()
		{
			AvailablePages.Clear();
			AvailablePages.AddRange(AvailablePagesLinq);
			
			// FindIndex returns -1 when every available page was shown, which leaves no current
			// page and raises no event.
			CurrentIndex = AvailablePages.FindIndex(IsNotYetShown);

			if (CurrentIndex >= 0)
			{
				OnWantShowPage();
			}
		}
	}
}
