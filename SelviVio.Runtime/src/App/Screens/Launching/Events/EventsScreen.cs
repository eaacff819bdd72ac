/*
 * Lists the events from FirebaseService.AvailableEvents. Rows are built from a prefab each time
 * the screen is enabled and destroyed when it is disabled, so each visit reflects the current
 * list. Each row's about request opens the about subview and its go request is passed to
 * LaunchingApp.LaunchEvent. Private and public events are filtered by a toggle pair that appears
 * only when both kinds are present. The back label and target depend on whether an authenticated
 * user exists: Profile for a signed-in user, Welcome otherwise.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Screens.Launching.Events.Components;
using SelviVio.Runtime.App.Screens.Launching.Events.Subviews;
using SelviVio.Runtime.App.Screens.Launching.Profile;
using SelviVio.Runtime.App.Screens.Launching.Welcome;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Screens.Launching.Events
{
    public class EventsScreen : BaseLaunchingScreen
    {
        private readonly List<EventItem> _eventItems = new ();
        [SerializeField] private Button _buttonBack;
        [SerializeField] private TextProLocalizer _textBack;
        [SerializeField] private GameObject _toggles;
        [SerializeField] private Toggle _toggleEvents;
        [SerializeField] private Toggle _toggleDemo;
        [SerializeField] private EventItem _eventItemPrefab;
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private AboutEventSubview _aboutEventSubview;

        private void Awake()
        {
            _toggleEvents.onValueChanged.AddListener(_ => HandleToggles());
            _toggleDemo.onValueChanged.AddListener(_ => HandleToggles());
            _buttonBack.onClick.AddListener(HandleBack);
        }

        private void OnEnable()
        {
            // The label matches HandleBack, which picks its target on the same check.
            _textBack.ChangeId(FirebaseService.ExistAuthUser ? "lnch.Profile" : "Back");

            // Items must be added before HandleToggles, because that method decides visibility
            // from the contents of _eventItems.
            AddItems();
            HandleToggles();
        }

        private void OnDisable()
        {
            ClearItems();
        }

        private void HandleBack()
        {
            if (FirebaseService.ExistAuthUser)
            {
                Go<ProfilePhotoScreen>();
                return;
            }

            Go<WelcomeScreen>();
        }

        private void HandleToggles()
        {
            var existPrivateEvents = _eventItems.Exists(i => i.IsPrivate);
            var existPublicEvents = _eventItems.Exists(i => !i.IsPrivate);
            // Toggles appear only when both kinds exist. For example, with 2 private and 0 public
            // events they stay hidden and no filtering happens.
            var toggleVisibility = existPrivateEvents && existPublicEvents;
            // Only _toggleEvents is read: on shows the private rows, off shows the public ones.
            var isPrivateSelected = _toggleEvents.isOn;

            _toggles.EnsureState(toggleVisibility);

            // When toggles are hidden, rows keep the active state set by InitWith, so all of them
            // stay visible.
            if (toggleVisibility)
            {
                _eventItems.ForEach(i => i.gameObject.SetActive(i.IsPrivate == isPrivateSelected));
            }
        }

        private void AddItems()
        {
            foreach (var eventLink in FirebaseService.AvailableEvents)
            {
                AddItem(eventLink);
            }
        }

        private void AddItem(EventData eventData)
        {
            var newItem = Instantiate(_eventItemPrefab, _transformItemsContainer);
            newItem.InitWith(eventData);
            // These subscriptions live on the new instance and go away with it when ClearItems
            // destroys the row.
            newItem.OnWantAbout += _aboutEventSubview.Show;
            newItem.OnWantGo += LaunchingApp.LaunchEvent;
            _eventItems.Add(newItem);
        }

        private void ClearItems()
        {
            // Destroy takes effect at the end of the frame, but the list is cleared at once, so
            // the next OnEnable starts from an empty list.
            _eventItems.ForEach(e => Destroy(e.gameObject));
            _eventItems.Clear();
        }
    }
}
