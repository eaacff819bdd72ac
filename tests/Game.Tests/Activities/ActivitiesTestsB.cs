/*
 * Drives the running game as an activities admin and checks each activity's lifecycle from start
 * to finish: enter, open an activity list in the admin panel, send settings, wake or sleep an
 * activity, then assert on models, on data read back from the server and on what the UI shows. The
 * private helpers build on one another in that order. ClickItem and SendSettings find rows among
 * the live ActivityItem objects, so a list must be open first. Stored data is read back through
 * the same FirebaseService callback the program uses, after a few frames have run. A second user
 * is simulated with PeerClient, which sends badges, cards and presentation updates to the current
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using SelviVio.Runtime.Activities.Modules;
using SelviVio.Runtime.Activities.Modules.Contacts.Components.Items;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Activities.Modules.Flipchart.Components;
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Activities.Modules.Gathering.Model.Data;
using SelviVio.Runtime.Activities.Modules.Presentations;
using SelviVio.Runtime.Activities.Modules.Presentations.Model.Data;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Models;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.Data.Settings;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.App.Services.Badges.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// Skirmish, flipchart, presentations, URL videos, contacts cards, talking games and gathering, run by an admin
    /// from the admin panel's activity lists (key O, then the list of the activity's kind) in the event's world.
    /// </summary>
    public class ActivitiesTestsB : EngineTest
    {
        /// <summary>
        /// Activity ids as the models and stored data know them, one per activity that the tests
        /// query directly; each must match the row whose display name the test clicks, for example
        /// Flipchart (12) is the row named "Flipchart".
        /// </summary>
        private const int Paintball = 11, Flipchart = 12, Presentation = 13, UrlVideo = 14, BusinessCards = 15, GreetingCards = 16, WhoAmI = 17, Gathering = 18;
        /// <summary>
        /// User id of the simulated peer. It is kept distinct from the id 77 that the skirmish
        /// tests use as a hit target, so hits and peer messages never refer to the same user.
        /// </summary>
        private const int Bob = 777;
        /// <summary>
        /// Main and alternative video addresses; the URL video test tells which one is active by
        /// comparing UrlVideosModel.GetVideoUrl with each of them.
        /// </summary>
        private const string Url = "https://example.org/talk.mp4", UrlAlternative = "https://example.org/talk-low.mp4";

        /// <summary>
        /// The user enters with only the activities-admin role; the complaint test needs a second
        /// role, so it repeats these steps itself. The list argument picks the panel button by
        /// suffix, so "Presentation" clicks buttonActivitiesPresentation.
        /// </summary>
        private static void EnterAsAdmin(string list = "Default")
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            Press(KeyCode.O);
            Click("buttonActivities" + list);
        }

        /// <summary>
        /// A button of the activity's row in the open list.
        /// </summary>
        private static GameObject ItemButton(string activity, string button) =>
            Object.FindObjectsOfType<ActivityItem>().Single(i => i.transform.Find("textName").GetComponent<TMP_Text>().text == activity)
                .transform.Find(button).gameObject;

        /// <summary>
        /// Reports activeInHierarchy, so a button counts as hidden when it or any of its parents is
        /// inactive, and not only when the button itself is switched off.
        /// </summary>
        private static bool ItemShows(string activity, string button) => ItemButton(activity, button).activeInHierarchy;

        private static void ClickItem(string activity, string button)
        {
            // Checking visibility first makes a hidden button fail here, with the activity and
            // button named in the message. Clicking it directly would let the test go on with no
            // effect.
            Assert.True(ItemShows(activity, button), activity + ": no " + button);
            Start.Program.Click(ItemButton(activity, button));
            // Lets the UI react before the caller asserts or clicks again.
            EngineLoop.Frames(FramesPerAction);
        }

        /// <summary>
        /// Opens the activity's settings panel, fills it, sends it and closes it.
        /// </summary>
        private static void SendSettings(string activity, string panel, Action fill = null)
        {
            // The order matters: the panel must be open before fill types into its fields, and
            // buttonBackground closes it last so the next ClickItem sees the list again.
            ClickItem(activity, "buttonSettings");
            fill?.Invoke();
            Click(panel + "/buttonSend");
            Click(panel + "/buttonBackground");
        }

        private static void WakeUp(string activity)
        {
            ClickItem(activity, "buttonWakeUp");
            // Gives the state change time to reach the model and the HUD; the assertions on State
            // and on shown subviews that follow rely on this pause.
            Wait(2);
        }

        private static void PutToSleep(string activity)
        {
            ClickItem(activity, "buttonSleep");
            Wait(2);
        }

        /// <summary>
        /// Reads the local model's view of the activity, not the server copy that Stored returns.
        /// </summary>
        private static ActivityState State(int activityId) => ActivitiesModel.GetActivityState(activityId);

        /// <summary>
        /// What the server holds, read as the program reads it.
        /// </summary>
        private static T Stored<T>(int activityId, int dataId) where T : ServerActivityData, new()
        {
            // Starts as null and is only set by the callback. If no data exists, or the callback
            // has not run within the frames below, null is returned;
            // ScoreboardSettings_ANumberOutOfRange_IsNotSent relies on this to show nothing was
            // sent.
            T stored = null;
            FirebaseService.GetActivity<T>(activityId, dataId, d => stored = d);
            EngineLoop.Frames(FramesPerAction);
            return stored;
        }

        [Fact]
        public void Skirmish_RunsOnceAwoken_AndAHitScoresAndShowsWhoHitWhomForThreeSeconds()
        {
            EnterAsAdmin();
            SendSettings("Paintball skirmish", "PaintballSettingsSubview");
            WakeUp("Paintball skirmish");
            Assert.Equal(ActivityState.Running, State(Paintball));

            // Dispatches the hit locally as the current user's own shot at user 77, with both
            // names filled, so the HUD has a name to show.
            BulletsModel.DispatchHitPlayer(new HitPlayerVolatileData { ActivityId = Paintball, OtherId = 77, SenderName = Name, OtherName = "Bob" });
            EngineLoop.Frames(FramesPerAction);

            Assert.True(IsShown("PaintballHudSubview(Clone)/gameObjectContainer"));
            Assert.Equal("Bob", Text("PaintballHudSubview(Clone)/gameObjectContainer/textOtherName"));
            // One hit gives a visual score of exactly 1, and the row stored under data id 2
            // belongs to the current user, the shooter.
            Assert.Equal(1f, ScoreboardModel.GetOwnVisualScore(Paintball));
            Assert.Equal(UsersModel.CurrentUserId, Stored<ScoreboardData>(Paintball, 2).Rows.Single().OwnerId);
            // Waits just past three seconds, so the note must be gone once its display time has
            // run out.
            Wait(3.2f);
            Assert.False(IsShown("PaintballHudSubview(Clone)/gameObjectContainer"));
        }

        [Fact]
        public void Skirmish_OnlyHitsOnTheCurrentUser_AreCountedInItsSession_AndANamelessHitShowsNoNote()
        {
            EnterAsAdmin();
            SendSettings("Paintball skirmish", "PaintballSettingsSubview");
            WakeUp("Paintball skirmish");

            // Three hits arrive over chat from user 77: two on the current user and one on 77
            // itself. Only the two on the current user should count, so the session's Int is
            // expected to be 2, not 3.
            foreach (int otherId in new[] { UsersModel.CurrentUserId, 77, UsersModel.CurrentUserId })
                PhotonChatService.SendHiddenPublic(new HitPlayerVolatileData { ActivityId = Paintball, OtherId = otherId, SenderUserId = 77 });
            EngineLoop.Frames(FramesPerAction);

            Assert.Equal(2, UsersModel.CurrentUniversalSession.Data.Int);
            // These hits carry no SenderName or OtherName, so no hit note is expected.
            Assert.False(IsShown("PaintballHudSubview(Clone)/gameObjectContainer"));
        }

        [Fact]
        public void Skirmish_ASecondRun_ScoresEachHitOnce()
        {
            EnterAsAdmin();
            SendSettings("Paintball skirmish", "PaintballSettingsSubview");
            WakeUp("Paintball skirmish");
            // Sleeping and waking again starts a second run; the score is read only after that, so
            // the check below sees only the hit made in this run.
            PutToSleep("Paintball skirmish");
            WakeUp("Paintball skirmish");
            float before = ScoreboardModel.GetOwnVisualScore(Paintball);

            BulletsModel.DispatchHitPlayer(new HitPlayerVolatileData { ActivityId = Paintball, OtherId = 77 });
            EngineLoop.Frames(FramesPerAction);

            // A hit counted twice would give before + 2; exactly one more proves each hit is
            // scored once.
            Assert.Equal(before + 1, ScoreboardModel.GetOwnVisualScore(Paintball));
        }

        [Fact]
        public void Flipchart_TheLeaderFinishingTheBoard_SavesTheTeamsResultsForThisRun()
        {
            EnterAsAdmin();
            SendSettings("Flipchart", "FlipchartSettingsSubview", () =>
            {
                // The leader role is set to the role the current user holds, so this user is the
                // leader and gets the finish button.
                Type("inputFieldLeaderRole", PlayerRoleIds.ActivitiesAdmin.ToString());
                Click("toggleNeedToCountResults");
            });
            WakeUp("Flipchart");
            Assert.Equal(ActivityState.Running, State(Flipchart));
            Assert.True(Stored<FlipchartSettings>(Flipchart, 1).NeedToCountResults);

            // Shows the board directly for the admin role with empty card lists, without going
            // through the world.
            FlipchartEditingHudSubview.Instance.OnFlipchartShown(Flipchart, PlayerRoleIds.ActivitiesAdmin, 1,
                new FlipchartCard[0], new FlipchartCard[0], "Plan", new Sprite[0]);
            EngineLoop.Frames(FramesPerAction);
            Click("popupSubview/buttonFinish");

            Assert.False(IsShown("popupSubview"));
            FlipchartResultsData results = null;
            FlipchartModel.GetResults(PlayerRoleIds.ActivitiesAdmin, r => results = r);
            EngineLoop.Frames(FramesPerAction);
            // The saved results must carry this run's start id, and that id must not be 0, so they
            // can later be told apart from an earlier run's.
            Assert.Equal(FlipchartActivity.GetActivityStartId(Flipchart), results.ActivityStartId);
            Assert.NotEqual(0L, results.ActivityStartId);
            Assert.True(ActivitiesModel.GetOrInitSession<FlipChartRealtimeData>(Flipchart, FlipChartRealtimeData.FlipChartDataId).IsFinished);
        }

        [Fact]
        public void Flipchart_ForAUserWhoIsNotTheLeader_TheBoardHasNoFinish_AndClosingItSavesNothing()
        {
            EnterAsAdmin();
            // The leader role is set to a role the current user lacks, so the board opens without
            // the finish button.
            SendSettings("Flipchart", "FlipchartSettingsSubview", () => Type("inputFieldLeaderRole", PlayerRoleIds.SuperAdmin.ToString()));
            WakeUp("Flipchart");

            FlipchartEditingHudSubview.Instance.OnFlipchartShown(Flipchart, PlayerRoleIds.ActivitiesAdmin, 1,
                new FlipchartCard[0], new FlipchartCard[0], "Plan", new Sprite[0]);
            EngineLoop.Frames(FramesPerAction);
            Assert.True(IsShown("popupSubview"));
            Assert.False(IsShown("popupSubview/buttonFinish"));
            FlipchartEditingHudSubview.Instance.OnFlipchartHide();
            EngineLoop.Frames(FramesPerAction);

            // Starts non-null so the Null assertion below proves the callback ran and returned
            // nothing, rather than never being called.
            FlipchartResultsData results = new FlipchartResultsData();
            FlipchartModel.GetResults(PlayerRoleIds.ActivitiesAdmin, r => results = r);
            EngineLoop.Frames(FramesPerAction);
            Assert.Null(results);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void Flipchart_SavedResults_AreClearedWhenTheyComeFromAnEarlierRun(bool thisRun, bool cleared)
        {
            EnterAsAdmin();
            SendSettings("Flipchart", "FlipchartSettingsSubview");
            WakeUp("Flipchart");
            long startId = FlipchartActivity.GetActivityStartId(Flipchart);
            // Stores results stamped either with this run's start id or with one less, standing
            // for an earlier run. Case (false, true): the stamp is startId - 1, so clearing is
            // expected to report true. Case (true, false): the stamp matches, so nothing is
            // cleared.
            FirebaseService.SetShared(new FlipchartResultsData { DataId = 1007, IndexesOfUserCards = { 0 }, ActivityStartId = thisRun ? startId : startId - 1 }, null);
            EngineLoop.Frames(FramesPerAction);

            // Nullable so an unset value fails both cases instead of passing as false.
            bool? reset = null;
            FlipchartModel.ClearResultsOfPreviousGame(7, Flipchart, r => reset = r);
            EngineLoop.Frames(FramesPerAction);
            Assert.Equal(cleared, reset);
        }

        [Fact]
        public void Presentation_AwokenWithASlidesUrl_ItsControlOpensOnlyOnceTheSlidesAreLoaded()
        {
            EnterAsAdmin("Presentation");
            SendSettings("Presentation", "PresentationSettingsSubview", () => Type("inputFieldSlidesUrl", "https://example.org/slides.txt"));
            WakeUp("Presentation");
            Assert.Equal(ActivityState.Running, State(Presentation));
            Assert.Equal("https://example.org/slides.txt", Stored<PresentationSettings>(Presentation, 1).SlidesUrl);

            // Right after waking, the slides are not loaded and the control button stays hidden;
            // HandlePresentationLoaded below loads the two slides by hand.
            Assert.False(PresentationsModule.IsLoaded(Presentation));
            Assert.False(IsShown("PresentationButtonItem/button"));

            PresentationsModule.HandlePresentationLoaded(Presentation, new List<string> { "a.png", "b.png" });
            Click("PresentationButtonItem/button");
            Assert.True(IsShown("presentationsTopSubview"));

            // Sleeping is expected to unload the slides and close the host's control.
            PutToSleep("Presentation");
            Assert.False(PresentationsModule.IsLoaded(Presentation));
            Assert.False(IsShown("presentationsTopSubview"));
        }

        [Fact]
        public void Presentation_TheHostSteps_WithinTheSlides_AndSendsTheTextAndAutoInterval()
        {
            EnterAsAdmin("Presentation");
            SendSettings("Presentation", "PresentationSettingsSubview", () => Type("inputFieldSlidesUrl", "https://example.org/slides.txt"));
            WakeUp("Presentation");
            PresentationsModule.HandlePresentationLoaded(Presentation, new List<string> { "a.png", "b.png" });
            PresentationsModule.StartPresentationControl();
            EngineLoop.Frames(FramesPerAction);
            // Reads the shared slide state stored under data id 0 fresh on each call, so every
            // assertion sees the value after the latest click.
            UniversalServerActivityData Shown() => Stored<UniversalServerActivityData>(Presentation, 0);

            // Starting at slide 0, Prev stays at 0. Two Nexts over two slides reach only index 1,
            // the last one, so the index stays within the slides.
            Click("presentationsTopSubview/buttonPrev");
            Assert.Equal(0, Shown().Data.IntArray[0]);
            Click("presentationsTopSubview/buttonNext");
            Click("presentationsTopSubview/buttonNext");
            Assert.Equal(1, Shown().Data.IntArray[0]);

            Type("presentationsTopSubview/inputFieldTextOnSlide", "Questions?");
            // A non-number interval is expected to be sent as 0, not rejected.
            Type("presentationsTopSubview/inputFieldAutoInterval", "soon");
            Click("presentationsTopSubview/buttonSend");
            Assert.Equal("Questions?", Shown().Data.StringArray[0]);
            Assert.Equal(0f, Shown().Data.FloatArray[0]);

            Click("presentationsTopSubview/buttonPrev");
            // Moving to another slide resets the index to 0 and clears the slide text to an empty
            // string.
            Assert.Equal(0, Shown().Data.IntArray[0]);
            Assert.Equal("", Shown().Data.StringArray[0]);
        }

        [Fact]
        public void Presentation_AnUpdateFromAnotherHost_ShowsItsSlideTextAndInterval()
        {
            EnterAsAdmin("Presentation");
            SendSettings("Presentation", "PresentationSettingsSubview", () => Type("inputFieldSlidesUrl", "https://example.org/slides.txt"));
            WakeUp("Presentation");
            PresentationsModule.HandlePresentationLoaded(Presentation, new List<string> { "a.png", "b.png" });
            PresentationsModule.StartPresentationControl();
            EngineLoop.Frames(FramesPerAction);
            string channel = ChannelsUtil.GetServerActivityChannelName(Presentation, 0);
            // The peer listens and publishes on the same channel the presentation's shared data
            // uses.
            using var bob = new PeerClient(Bob, channel);

            var update = Stored<UniversalServerActivityData>(Presentation, 0);
            // Raising the version makes the peer's copy newer than the stored one, so the update
            // is expected to be taken rather than ignored.
            update.Version++;
            (update.Data.IntArray, update.Data.StringArray, update.Data.FloatArray) = (new[] { 1 }, new[] { "Questions?" }, new[] { 2.5f });
            bob.Publish(channel, update);
            Wait(1);

            // Index 1 shows as "2 / 2": the slide number counts from 1, followed by the total of
            // two slides.
            Assert.Equal("2 / 2", Text("presentationsTopSubview/textSlideIndex"));
            Assert.Equal("Questions?", InputText("presentationsTopSubview/inputFieldTextOnSlide"));
            Assert.Equal("2.5", InputText("presentationsTopSubview/inputFieldAutoInterval"));
        }

        [Fact]
        public void UrlVideo_PlaysTheSettingsUrl_TheHudSwitchesToTheAlternative_AndSleepStopsIt()
        {
            EnterAsAdmin("UrlVideo");
            SendSettings("Video by URL", "UrlVideoSettingsSubview", () =>
            {
                Type("inputFieldUrl", Url);
                Type("inputFieldUrlAlternative", UrlAlternative);
            });
            // Before waking, the video HUD shows no refresh button.
            Assert.False(IsShown("UrlVideosHudSubview(Clone)/buttonRefresh"));
            WakeUp("Video by URL");

            Assert.Equal(Url, UrlVideosModel.GetVideoUrl(UrlVideo));
            Assert.True(IsShown("UrlVideosHudSubview(Clone)/buttonRefresh"));
            // The toggle switches between the two addresses; the second click returns to the main
            // one.
            Click("UrlVideosHudSubview(Clone)/toggleAlternative");
            Assert.Equal(UrlAlternative, UrlVideosModel.GetVideoUrl(UrlVideo));
            Click("UrlVideosHudSubview(Clone)/toggleAlternative");
            Assert.Equal(Url, UrlVideosModel.GetVideoUrl(UrlVideo));

            PutToSleep("Video by URL");
            // Sleeping is expected to clear the address to an empty string and hide both HUD
            // controls.
            Assert.Equal("", UrlVideosModel.GetVideoUrl(UrlVideo));
            Assert.False(IsShown("UrlVideosHudSubview(Clone)/buttonRefresh"));
            Assert.False(IsShown("UrlVideosHudSubview(Clone)/toggleAlternative"));
        }

        [Fact]
        public void UrlVideo_Settings_TheTimeIsStoredOnlyWhileUsed_AndANonNumberIsNotSent()
        {
            EnterAsAdmin("UrlVideo");
            SendSettings("Video by URL", "UrlVideoSettingsSubview", () =>
            {
                Click("toggleUseTime");
                Type("inputFieldTime", "12.5");
            });
            Assert.Equal(12.5f, Stored<UrlVideoSettings>(UrlVideo, 1).Time);

            SendSettings("Video by URL", "UrlVideoSettingsSubview", () => Click("toggleUseTime"));
            // With the time toggle turned off again, the stored time becomes -1 rather than
            // keeping 12.5.
            Assert.Equal(-1f, Stored<UrlVideoSettings>(UrlVideo, 1).Time);

            ClickItem("Video by URL", "buttonSettings");
            Assert.False(IsShown("UrlVideoSettingsSubview/inputFieldTime"));
            Type("inputFieldVolume", "loud");
            // A volume that is not a number throws FormatException on send, and the stored volume
            // stays at 1, the value from the earlier sends.
            Assert.Throws<FormatException>(() => Click("UrlVideoSettingsSubview/buttonSend"));
            Assert.Equal(1f, Stored<UrlVideoSettings>(UrlVideo, 1).Volume);
        }

        [Fact]
        public void TalkingGame_WhoAmI_ShowsItsHudWhileRunning()
        {
            EnterAsAdmin();
            SendSettings("Who am I", "WhoAmISettingsSubview");
            WakeUp("Who am I");
            Assert.Equal(ActivityState.Running, State(WhoAmI));
            Assert.True(IsShown("whoAmISubview"));
            // Waking is expected to give this talking game 5 cards.
            Assert.Equal(5, TalkingGamesModel.GetCards(WhoAmI).Count);

            PutToSleep("Who am I");
            Assert.Equal(ActivityState.Sleeping, State(WhoAmI));
            Assert.False(IsShown("whoAmISubview"));
            WakeUp("Who am I");
            Assert.True(IsShown("whoAmISubview"));
        }

        [Fact]
        public void Gathering_TheSpawnMultiplierIsStored_AndSettingsCanBeEditedOnlyWhileAsleep()
        {
            EnterAsAdmin();
            // Before any settings have been sent, the row offers no wake-up.
            Assert.False(ItemShows("Gathering", "buttonWakeUp"));
            SendSettings("Gathering", "GatheringSettingsSubview", () => Type("inputFieldSpawnMultiplier", "1.5"));
            Assert.Equal(1.5f, Stored<GatheringSettings>(Gathering, 1).SpawnMultiplier);

            WakeUp("Gathering");
            Assert.Equal(ActivityState.Running, State(Gathering));
            Assert.True(ItemShows("Gathering", "buttonSleep"));
            // While running, the row offers sleep but not settings, so settings can only be edited
            // while asleep.
            Assert.False(ItemShows("Gathering", "buttonSettings"));
        }

        [Theory]
        [InlineData("Business cards", BusinessCards, "BusinessCard")]
        [InlineData("Greeting cards", GreetingCards, "GreetingCard")]
        public void ContactsCard_SentFromTheOtherUsersPanel_WhileAwake_ReachesThatUserWithTheSendersTexts(string activity, int activityId, string card)
        {
            EnterAsAdmin();
            using var bob = new PeerClient(Bob);
            // While the activity sleeps, its row has no settings button and the peer's panel has
            // no card button.
            Assert.False(ItemShows(activity, "buttonSettings"));
            OpenPanelOf(bob);
            Assert.False(IsShown(card + "ButtonItem/button"));

            WakeUp(activity);
            Assert.Equal(ActivityState.Running, State(activityId));
            OpenPanelOf(bob);
            Assert.True(IsShown("otherUserTopSubview"));
            Click(card + "ButtonItem/button");
            // Choosing the card closes the peer's panel and opens the send form filled with the
            // current user's name and email.
            Assert.False(IsShown("otherUserTopSubview"));
            Assert.Equal(new[] { Name, Email }, new[] { "inputName", "inputEmail" }.Select(i => InputText(card + "SendSubview/" + i)));
            Assert.True(IsShown(card + "SendSubview/buttonNextCard"));
            Type(card + "SendSubview/inputName", "Ann Lee");
            // The card preview follows the typed name at once.
            Assert.Equal("Ann Lee", Object.FindObjectOfType<CardItem>().transform.Find("textName").GetComponent<TMP_Text>().text);
            while (Start.Program.Find(card + "SendSubview/buttonPrevCard").GetComponent<Button>().interactable) Click(card + "SendSubview/buttonPrevCard");
            Click(card + "SendSubview/buttonNextCard");
            Click(card + "SendSubview/buttonSend");

            // Exactly one message must reach the peer; its type name is the card name plus "Data",
            // for example BusinessCardData.
            var sent = Assert.IsAssignableFrom<BaseCardData>(Assert.Single(bob.Received));
            Assert.Equal((card + "Data", 1), (sent.GetType().Name, sent.CardIndex));
            Assert.Equal(new[] { "Ann Lee", Email }, sent.StringArray);
            Assert.Equal(UsersModel.CurrentUserId, sent.SenderUserId);
            Assert.False(IsShown(card + "SendSubview"));
            // The confirmation uses a key with "Card" removed, so BusinessCard looks up
            // act.cont.BusinessSent.
            Assert.Equal(LocalizationModule.GetLocalizationFor("act.cont." + card.Replace("Card", "") + "Sent"), Text("messagePopup/textContent"));

            PutToSleep(activity);
            OpenPanelOf(bob);
            Assert.False(IsShown(card + "ButtonItem/button"));
        }

        [Theory]
        [InlineData("Business cards", "BusinessCard")]
        [InlineData("Greeting cards", "GreetingCard")]
        public void ContactsCard_FromAnotherUser_ShowsAsAPictureOfTheCard_NamingTheSender(string activity, string card)
        {
            EnterAsAdmin();
            WakeUp(activity);
            // The admin panel is closed first;
            // ContactsCards_OwnCardsAreNotShown_AndAnotherUsersWaitsUntilNoPanelIsOpen shows that
            // a card waits while a panel is open.
            Click("adminParentSubview/buttonBackground");
            using var bob = new PeerClient(Bob);

            bob.SendPrivate(UsersModel.CurrentUserId, Card(card, "Bob"));
            Wait(4);

            Assert.Equal(Received(card, "Bob"), Text(card + "ReceivedSubview/textMessage"));
            var picture = Start.Program.Find(card + "ReceivedSubview/rawImageFitter/rawImage").GetComponent<RawImage>().texture;
            // The received card is drawn as a 640 by 360 picture.
            Assert.Equal((640, 360), (picture.width, picture.height));
            Click(card + "ReceivedSubview/buttonCancel");
            Assert.False(IsShown(card + "ReceivedSubview"));
        }

        [Fact]
        public void ContactsCards_OwnCardsAreNotShown_AndAnotherUsersWaitsUntilNoPanelIsOpen()
        {
            EnterAsAdmin();
            WakeUp("Business cards");
            using var bob = new PeerClient(Bob);

            // A card from the current user's own name goes out with the current user's id as
            // sender (see Card) and is expected never to show.
            PhotonChatService.SendHiddenPrivate(UsersModel.CurrentUserId, Card("BusinessCard", Name));
            bob.SendPrivate(UsersModel.CurrentUserId, Card("BusinessCard", "Bob"));
            Wait(4);
            // The admin panel is still open, so the peer's card is expected to wait.
            Assert.False(IsShown("BusinessCardReceivedSubview"));

            // Closing the panel lets the waiting card show.
            Click("adminParentSubview/buttonBackground");
            Wait(4);
            Assert.Equal(Received("BusinessCard", "Bob"), Text("BusinessCardReceivedSubview/textMessage"));
            Click("BusinessCardReceivedSubview/buttonCancel");
            Wait(4);
            Assert.False(IsShown("BusinessCardReceivedSubview"));
        }

        [Fact]
        public void Timer_WhileRunning_TheHudCountsDownTheTimeLeft_UnderItsRunningMessage()
        {
            EnterAsAdmin();
            SendSettings("Timer", "TimerSettingsSubview", () =>
            {
                // Duration 90 and Wait(10) below leave about 80 seconds. The range 76 to 80 allows
                // for time taken by waking and by the frames.
                Type("inputFieldDuration", "90");
                Type("inputFieldRunningMessage", "Hurry");
            });
            Assert.False(IsShown("TimerVisualizerItem"));
            WakeUp("Timer");
            Wait(10);

            Assert.Equal("Hurry", Text("TimerVisualizerItem/textRunningCaption"));
            Assert.InRange(TimeSpan.ParseExact(Text("TimerVisualizerItem/textTime"), "mm\\:ss", null).TotalSeconds, 76, 80);
            // Far past the duration, the display is expected to stop at 00:00 rather than go
            // negative.
            Wait(100);
            Assert.Equal("00:00", Text("TimerVisualizerItem/textTime"));
            PutToSleep("Timer");
            Assert.False(IsShown("TimerVisualizerItem"));
        }

        [Fact]
        public void Complaint_FromTheOtherUsersPanel_WhileSanctionsRun_ReachesTheSanctionsAdmin()
        {
            // Holds both roles, so the user can run Sanctions and also be the admin who receives
            // the complaint.
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin, PlayerRoleIds.SanctionsAdmin));
            Press(KeyCode.O);
            Click("buttonActivitiesDefault");
            SendSettings("Sanctions", "SanctionsSettingsSubview");
            WakeUp("Sanctions");
            Click("adminParentSubview/buttonBackground");

            using var bob = new PeerClient(Bob);
            OpenPanelOf(bob);
            Click("ComplaintButtonItem/button");
            Assert.False(IsShown("otherUserTopSubview"));
            // The complaint form lists the first localized reason.
            Assert.Equal(LocalizationModule.GetLocalizationFor("act.SanctionsReason1"), Text("userComplaintSubview/container/reasonPrefab"));
            Type("userComplaintSubview/inputFieldNote", " spam ");
            Click("userComplaintSubview/buttonSend");
            Wait(1);

            Assert.Equal(LocalizationModule.GetLocalizationFor("act.ComplaintSent"), Text("messagePopup/textContent"));
            // The note is stored trimmed, " spam " becoming "spam", under the complaint about the
            // peer.
            Assert.Equal(new[] { "spam" }, SanctionsModel.GetComplaints(Bob).NoteByUserId.Values.ToArray());
        }

        /// <summary>
        /// Builds the expected received text, for example GreetingCard becomes
        /// act.cont.GreetingReceived, with {0} replaced by the sender's name.
        /// </summary>
        private static string Received(string card, string sender) =>
            LocalizationModule.GetLocalizationFor("act.cont." + card.Replace("Card", "") + "Received").Replace("{0}", sender);

        /// <summary>
        /// A minimal badge: the name as the first of three strings, plus a three-byte array.
        /// </summary>
        private static BadgeData Badge(int userId, string name) => new BadgeData { UserId = userId, StringArray = new[] { name, "", "" }, ByteArray = new byte[3] };

        /// <summary>
        /// Bob's badge reaches the user (Bob's answer to a badge request), who then opens Bob's panel.
        /// </summary>
        private static void OpenPanelOf(PeerClient bob)
        {
            // The panel can only show the peer once the peer's badge is known, so the badge is
            // delivered before the interaction is asked for.
            bob.SendPrivate(UsersModel.CurrentUserId, new BadgeResponseData { SenderUserId = Bob, BadgeData = Badge(Bob, "Bob") });
            EngineLoop.Frames(FramesPerAction);
            UsersModel.HandleWantInteractWith(Bob);
            EngineLoop.Frames(FramesPerAction);
        }

        private static BaseCardData Card(string card, string sender)
        {
            // Picks the concrete card type from the name; any name other than BusinessCard gives a
            // greeting card.
            var data = card == "BusinessCard" ? (BaseCardData)new BusinessCardData() : new GreetingCardData();
            // A sender equal to the current user's Name is taken as the current user; any other
            // name is taken as the peer.
            data.SenderUserId = sender == Name ? UsersModel.CurrentUserId : Bob;
            data.BadgeData = Badge(data.SenderUserId, sender);
            // The email is derived from the sender's name in lowercase.
            data.StringArray = new[] { sender, sender.ToLower() + "@example.org" };
            return data;
        }

        [Fact]
        public void AdminList_OpeningAnotherActivitysSettings_ClosesTheOpenOne()
        {
            EnterAsAdmin();
            ClickItem("Gathering", "buttonSettings");
            ClickItem("Who am I", "buttonSettings");

            // Opening a second settings panel closes the first one, and the open panel shows the
            // second activity's name.
            Assert.False(IsShown("GatheringSettingsSubview"));
            Assert.Equal("Who am I", Text("WhoAmISettingsSubview/textName"));
        }

        [Theory]
        [InlineData("inputFieldNumRows", "300")]
        [InlineData("inputFieldMinDuration", "")]
        [InlineData("visual2ScorePrefab", "x")]
        public void ScoreboardSettings_ANumberOutOfRange_IsNotSent(string field, string text)
        {
            EnterAsAdmin();
            ClickItem("Gathering", "buttonSettings");
            Type(field, text);

            // Each invalid value (300 rows, an empty minimum duration, a non-number) makes send
            // throw, and nothing is stored for the activity.
            Assert.ThrowsAny<Exception>(() => Click("GatheringSettingsSubview/buttonSend"));
            Assert.Null(Stored<GatheringSettings>(Gathering, 1));
        }

        [Fact]
        public void ScoreboardSettings_ScoresAndTeamsAreAddedAndRemoved_KeepingOneScore()
        {
            EnterAsAdmin();
            ClickItem("Who am I", "buttonSettings");
            // With one score, the remove button is hidden, so at least one score is always kept.
            Assert.False(IsShown("WhoAmISettingsSubview/buttonRemoveScore"));
            Click("WhoAmISettingsSubview/buttonAddScore");
            Click("WhoAmISettingsSubview/buttonAddTeamRole");
            Click("WhoAmISettingsSubview/buttonSend");

            var sent = Stored<WhoAmISettings>(WhoAmI, 1);
            Assert.Equal(2, sent.NumScores);
            Assert.True(sent.UseTeams);
            // After one score and one team role are added, the stored settings have two scores,
            // teams turned on and one row to save.
            Assert.Equal(1, sent.NumRowsToSave);

            Click("WhoAmISettingsSubview/buttonRemoveScore");
            Click("WhoAmISettingsSubview/buttonRemoveTeamRole");
            // Removing back to one score hides the score's remove button, and removing the only
            // team role hides the team-role remove button.
            Assert.False(IsShown("WhoAmISettingsSubview/buttonRemoveScore"));
            Assert.False(IsShown("WhoAmISettingsSubview/buttonRemoveTeamRole"));
        }
    }
}
