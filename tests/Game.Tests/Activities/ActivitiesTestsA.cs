/*
 * Runs the admin panel's activities through the game UI in xUnit tests, checking what the admin
 * and the player see and what is stored. Most tests enter as an activities admin and press O to
 * open the default list. They click a row's buttons by its id, fill and send its settings panel,
 * and wake the activity or put it to sleep. They then check shown subviews and texts, the current
 * session's data and the documents under eventsRelated/<EventId>/. In those documents
 * activities/<id>/data/1 holds an activity's settings, data/2 its scoreboard, and shared/5 the
 * list of activities that are not sleeping. Some tests instead seed that server state before
 * entry, or publish settings through a PeerClient on the activity's channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using SelviVio.Runtime.Activities.Modules.Polls;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Modules.Questions.Model;
using SelviVio.Runtime.Activities.Modules.Snowballs;
using SelviVio.Runtime.Activities.Modules.Snowballs.Model.Data;
using SelviVio.Runtime.Activities.Modules.Timer.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.Activities.Subviews.Settings;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Subviews.Popups.Dialog;
using SelviVio.Runtime.App.Subviews.Popups.NativeBrowsing;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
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
    /// The activities of the polls, questions, lottery, timer, snowballs and marketing modules as an admin runs them
    /// from the admin panel's list of activities (ids as in event-world.json) and a player answers them, and the rules
    /// of that list and its settings. The questions, groups and trigger zone are those of activity-parts.json.
    /// </summary>
    public class ActivitiesTestsA : EngineTest
    {
        /// <summary>
        /// Ids of the rows in the default list; Row turns id n into itemPrefab#(n+1), so Snowballs
        /// (10) is itemPrefab#11.
        /// </summary>
        private const int Diagram = 0, Table = 1, FigureColour = 2, Pictures = 3, Matrix = 4, Final = 5, Theme = 6,
            Contest = 7, Lottery = 8, Timer = 9, Snowballs = 10;

        /// <summary>
        /// Business and Vip are passed to Admin as a second role; Expo is the value given to
        /// CharacterModule.TeleportMe in the marketing test.
        /// </summary>
        private const int Expo = 3, Business = 14, Vip = 15;

        /// <summary>
        /// Path of the message popup's text, which the timer and lottery tests read for their
        /// start, finish and winner messages.
        /// </summary>
        private const string Message = "messagePopup/textContent";

        // The list shows the activities of the default kind by id; ids 0..12 are the first rows.
        private static string Row(int id) => "itemPrefab#" + (id + 1) + "/";

        /// <summary>
        /// A group of 0 gives the admin role alone; any other value is added as a second role.
        /// Every Row click needs this first, since it opens the default list.
        /// </summary>
        private static void Admin(int group = 0)
        {
            EnterGame(group == 0 ? Roles(PlayerRoleIds.ActivitiesAdmin) : Roles(PlayerRoleIds.ActivitiesAdmin, group));
            Press(KeyCode.O);
            Click("buttonActivitiesDefault");
        }

        /// <summary>
        /// The panel's name is looked up after the click, so callers can prefix field paths with it
        /// without knowing which settings subview the activity uses.
        /// </summary>
        private static string OpenSettings(int id)
        {
            Click(Row(id) + "buttonSettings");
            return Object.FindObjectOfType<BaseSettingsSubview>().name;
        }

        // Fills the activity's settings panel (a toggle... field is clicked), sends it and closes it.
        private static void Configure(int id, params (string field, string text)[] fields)
        {
            // A field whose name starts with "toggle" is clicked and its text ignored, so callers
            // pass null for it; every other field has its text typed in.
            string panel = OpenSettings(id);
            foreach (var (field, text) in fields)
                if (field.StartsWith("toggle", StringComparison.Ordinal)) Click(panel + "/" + field);
                else Type(panel + "/" + field, text);
            // Sending stores the settings as activities/<id>/data/1, which StoredSettings reads
            // back; the background click then closes the panel.
            Click(panel + "/buttonSend");
            Click(panel + "/buttonBackground");
        }

        private static void WakeUp(int id)
        {
            // The one-second wait lets the wake reach the stored list and the player's view before
            // the test checks them.
            Click(Row(id) + "buttonWakeUp");
            Wait(1f);
        }

        private static void PutToSleep(int id)
        {
            Click(Row(id) + "buttonSleep");
            Wait(1f);
        }

        /// <summary>
        /// For example, Doc("shared/5") gives "eventsRelated/&lt;EventId&gt;/shared/5".
        /// </summary>
        private static string Doc(string path) => "eventsRelated/" + EventId + "/" + path;

        /// <summary>
        /// Blocks until the write finishes, so the game can see the document when the test goes on.
        /// </summary>
        private static void Store(string path, object data) => Server.Document(Doc(path)).SetAsync(data).Wait();

        /// <summary>
        /// Tests rely on a document that was never written coming back as null, as in the snowballs
        /// and unparsable-number tests.
        /// </summary>
        private static T Stored<T>(string path) => Server.Document(Doc(path)).GetSnapshotAsync().Result.ConvertTo<T>();

        private static T StoredSettings<T>(int id) => Stored<T>("activities/" + id + "/data/1");

        private static ScoreboardData Board(int id) => Stored<ScoreboardData>("activities/" + id + "/data/2");

        /// <summary>
        /// Seeds a scoreboard: (1, 50f) becomes a row with OwnerId 1, OwnerName "P1" and the single
        /// score 50.
        /// </summary>
        private static void StoreBoard(int id, params (int owner, float score)[] rows) =>
            Store("activities/" + id + "/data/2", new ScoreboardData
            {
                ActivityId = id, DataId = 2, Version = 1,
                Rows = rows.Select(r => new ScoreboardRowData { OwnerId = r.owner, OwnerName = "P" + r.owner, Scores = new[] { r.score } }).ToList()
            });

        /// <summary>
        /// Where a finished poll or contest leaves its run's start id (Long) and its answers
        /// (IntArray).
        /// </summary>
        private static UniversalSerializedData Session => UsersModel.CurrentUniversalSession.Data;

        // The shown answer with the text in the questions popup.
        private static Transform Answer(string popup, string text) => Object.FindObjectsOfType<AnswerItem>()
            .Single(i => i.transform.parent.parent.name == popup && i.transform.Find("text").GetComponent<TMP_Text>().text == text).transform;

        /// <summary>
        /// Answer matches the popup by the AnswerItem's grandparent and the answer by its text;
        /// Single throws if none or several match. Use toggleMany for polls that allow many
        /// answers.
        /// </summary>
        private static void Choose(string popup, string text, string control = "toggleOne")
        {
            Start.Program.Click(Answer(popup, text).Find(control).gameObject);
            EngineLoop.Frames(FramesPerAction);
        }

        /// <summary>
        /// Writes the server list with only this activity awake; tests call it inside EnterGame's
        /// server callback so it is there at entry.
        /// </summary>
        private static void ServerRuns(int id) =>
            Store("shared/5", new ActivitiesData { Version = 1, NonSleepingActivities = { new ActivityData { ActivityId = id } } });

        #region One run of each activity

        [Fact]
        public void DiagramPoll_SentAndWoken_OpensForThePlayerWithTheQuestionAsSent()
        {
            // The poll stays hidden after its settings are sent and opens only on waking; the
            // answers field is split at the newline, so "Red\nBlue" is stored as two answers.
            Admin();
            Configure(Diagram, ("inputFieldQuestion", "Best colour?"), ("inputFieldAnswers", "Red\nBlue"));
            Assert.False(IsShown("diagramSubview"));

            WakeUp(Diagram);

            Assert.True(IsShown("diagramSubview"));
            Assert.False(IsShown("tableSubview"));
            var settings = StoredSettings<DiagramPollSettings>(Diagram);
            Assert.Equal("Best colour?", settings.Question);
            Assert.Equal(new[] { "Red", "Blue" }, settings.Answers);
        }

        [Fact]
        public void TablePoll_SentAndWoken_OpensTheTablePoll()
        {
            Admin();
            Configure(Table, ("inputFieldNumInTable", "3"), ("inputFieldQuestionTimeLimit", "20"));
            WakeUp(Table);

            Assert.True(IsShown("tableSubview"));
            Assert.False(IsShown("diagramSubview"));
            var settings = StoredSettings<TablePollSettings>(Table);
            Assert.Equal(3, settings.NumInTable);
            Assert.Equal(20, settings.QuestionTimeLimit);
        }

        [Theory]
        [InlineData(false, new[] { "Blue" }, 2)]
        [InlineData(true, new[] { "Red", "Blue" }, 3)]
        public void DiagramPoll_TheAnswersChosen_AreSentWithTheRun_OnceOneIsChosen(bool many, string[] answers, int mask)
        {
            // The expected mask has bit i set for answer i: Blue alone gives 2, and Red and Blue
            // give 1 + 2 = 3.
            Admin();
            var fields = new List<(string, string)> { ("inputFieldQuestion", "Best colour?"), ("inputFieldAnswers", "Red\nBlue") };
            if (many) fields.Add(("toggleCanSelectMany", null));
            Configure(Diagram, fields.ToArray());
            WakeUp(Diagram);
            // Next stays hidden until an answer is chosen.
            Assert.False(IsShown("diagramSubview/buttonNext"));

            foreach (string answer in answers) Choose("diagramSubview", answer, many ? "toggleMany" : "toggleOne");
            Click("diagramSubview/buttonNext");

            Assert.Equal(ActivityTimeUtil.GetActivityStartId(Diagram), Session.Long);
            Assert.Equal(new[] { mask }, Session.IntArray);
            Assert.True(IsShown("diagramSubview/buttonFinish"));
        }

        [Fact]
        public void TablePoll_AQuestionLeftUnansweredPastItsTimeLimit_IsSkipped()
        {
            // With a 2 s limit, the 3 s wait lets the first question lapse, so the step moves from
            // "1 / 2" to "2 / 2" and the first answer is recorded as 0. The second wait lets the
            // last question's limit run out too, so the poll finishes.
            Admin();
            Configure(Table, ("inputFieldQuestionTimeLimit", "2"));
            WakeUp(Table);
            Assert.Equal("1 / 2", Text("tableSubview/textStep"));
            Wait(3f);
            Assert.Equal("2 / 2", Text("tableSubview/textStep"));

            Choose("tableSubview", "Business", "toggleMany");
            Wait(3f);

            Assert.Equal(new[] { 0, 4 }, Session.IntArray);
            Assert.True(IsShown("tableSubview/buttonFinish"));
        }

        [Fact]
        public void FigureColourPoll_Woken_OpensOnlyWhenTheTeamStartsIt()
        {
            // A team start before waking shows nothing, and waking alone shows nothing either;
            // only a team start while the poll is awake opens it.
            Admin();
            Configure(FigureColour, ("inputFieldDelayBefore", "2"));
            PollsModule.StartTeamFigureColorPoll();
            EngineLoop.Frames(FramesPerAction);
            Assert.False(IsShown("figureColorSubview"));

            WakeUp(FigureColour);
            Assert.False(IsShown("figureColorSubview"));
            PollsModule.StartTeamFigureColorPoll();
            EngineLoop.Frames(FramesPerAction);

            Assert.True(IsShown("figureColorSubview"));
        }

        [Theory]
        [InlineData(Pictures, "picturesSubview")]
        [InlineData(Matrix, "matrixSubview")]
        public void PollWithoutSettings_WokenAtOnce_OpensForThePlayer(int id, string poll)
        {
            // These polls have no settings button, so waking needs no settings, and afterwards the
            // row offers Sleep.
            Admin();
            Assert.False(IsShown(Row(id) + "buttonSettings"));

            WakeUp(id);

            Assert.True(IsShown(poll));
            Assert.True(IsShown(Row(id) + "buttonSleep"));
        }

        [Fact]
        public void PicturesPoll_APickedPicture_ShowsItsResult_AndTheOthersStopReacting()
        {
            Admin();
            WakeUp(Pictures);
            Assert.Equal("Pick the view you like best.", Text("picturesSubview/textQuestion"));
            Assert.False(IsShown("picturesSubview/buttonOk"));

            // Picture 1 is picked first; the later click on picture 0 must leave the result shown
            // for picture 1 unchanged.
            foreach (int index in new[] { 1, 0 })
            {
                Start.Program.Click(Object.FindObjectsOfType<PictureAnswerItem>().Single(p => p.Index == index).transform.Find("button").gameObject);
                EngineLoop.Frames(FramesPerAction);
            }

            Assert.Equal("You are looking for heights.", Text("picturesSubview/textResult"));
            Click("picturesSubview/buttonOk");
            Assert.False(IsShown("picturesSubview"));
        }

        [Fact]
        public void FinalPoll_Woken_OpensAfterItsDelay_AndStoresTheAnswersAndScoreInTheUsersRecord()
        {
            // After 7 s the poll is still hidden; after 3 s more, 10 s in all, it is open. The
            // answers then go to the user's record users/<id>/data/0 rather than to the session.
            Admin();
            WakeUp(Final);
            Wait(7f);
            Assert.False(IsShown("finalSubview"));
            Wait(3f);

            Choose("finalSubview", "Great");
            Click("finalSubview/buttonNext");
            Start.Program.Type(Answer("finalSubview", "Your comment").Find("input").gameObject, "More coffee");
            Click("finalSubview/buttonNext");

            var record = Stored<UniversalServerUserData>("users/" + UsersModel.CurrentUserId + "/data/0").Data;
            Assert.Equal(ActivityTimeUtil.GetActivityStartId(Final), record.Long);
            Assert.Equal(3, record.Int);
            Assert.Equal(new[] { 1, 1 }, record.IntArray);
            Assert.Equal(new[] { "", "More coffee" }, record.StringArray);
            Assert.False(IsShown("finalSubview"));
        }

        [Theory]
        [InlineData(0, null)]
        [InlineData(Business, "Dogs")]
        [InlineData(Vip, "Cats")]
        public void Theme_SentAndWoken_GivesEachGroupItsTheme_AndNoneToAPlayerOutsideTheGroups(int group, string theme)
        {
            // The activity runs for every player, but the theme subview opens only for a player in
            // one of the groups; group 0 sees none.
            Admin(group);
            Configure(Theme, ("inputFieldTitle", "Topic"), ("inputFieldIndexOffset", "1"), ("inputFieldThemes", "Cats\nDogs"));
            WakeUp(Theme);

            Assert.Equal(ActivityState.Running, ActivitiesModel.GetActivityState(Theme));
            Assert.Equal(new[] { "Cats", "Dogs" }, StoredSettings<ThemeSettings>(Theme).Themes);
            Assert.Equal(theme != null, IsShown("themeSubview"));
            if (theme != null) Assert.Equal(("Topic", theme), (Text("themeSubview/textTitle"), Text("themeSubview/textTheme")));
        }

        [Theory]
        [InlineData(new[] { 2, 1, 1 }, 5f)]
        [InlineData(new[] { 1, 1, 2 }, 0f)]
        public void Contest_Woken_OpensForThePlayer_WhoseRightAnswersScore_AndTheScoreAndTimeGoToTheBoard(int[] answers, float score)
        {
            const string page = "contestSubview/pageContainer/";
            // Adding a score gives the contest two: the first with the value 10, the second with
            // 1. Asking for the contest before it is woken shows nothing.
            Admin();
            string panel = OpenSettings(Contest);
            Click(panel + "/buttonAddScore");
            Type("containerScores/visual2ScorePrefab#1", "10");
            Type("containerScores/visual2ScorePrefab#2", "1");
            Click(panel + "/buttonSend");
            Click(panel + "/buttonBackground");
            QuestionsModel.DispatchWantActivateContest();
            EngineLoop.Frames(FramesPerAction);
            Assert.False(IsShown("contestSubview"));

            WakeUp(Contest);
            Assert.Equal("Which planet is the largest?", Text(page + "questionPrefab(Clone)/text"));
            // The one-second wait before each answer means the recorded time, scores[0], grows
            // with the answers; the right-answer score goes to scores[1].
            foreach (int answer in answers)
            {
                Wait(1f);
                Click(page + "answersContainerPrefab(Clone)/answerPrefab(Clone)#" + answer + "/button");
            }
            Wait(1f);

            Assert.Equal(score.ToString(), Text("gameObjectResult/textResult"));
            Assert.Equal(ActivityTimeUtil.GetActivityStartId(Contest), Session.Long);
            float[] scores = Board(Contest).Rows.Single().Scores;
            Assert.Equal(score, scores[1]);
            Assert.InRange(scores[0], 30f, 50f);
            Click("gameObjectResult/buttonFinish");
            Assert.False(IsShown("contestSubview"));
        }

        [Fact]
        public void Lottery_Woken_RollsScoresIntoTheBoard_ThenTellsTheWinner()
        {
            // With chance 1 and a range of 100 to 101, each roll adds at least 100 points, each
            // worth 17, the first score's default value seen in the scoreboard-settings test. The
            // winner message is sent with spaces around it and expected shown without them.
            Admin();
            Configure(Lottery, ("inputFieldMinDuration", "1"), ("inputFieldAddChance", "1"), ("inputFieldAddMin", "100"),
                ("inputFieldAddMax", "101"), ("inputFieldDelayWinners", "1"), ("inputFieldWinnerMessageId", " You won "));
            WakeUp(Lottery);
            Wait(2f);

            Assert.Equal("You won", Text(Message));
            ScoreboardRowData row = Board(Lottery).Rows.Single();
            Assert.Equal(UsersModel.CurrentUserId, row.OwnerId);
            Assert.True(row.Scores[0] >= 100 * 17 && row.Scores[0] % (100 * 17) == 0);
        }

        [Fact]
        public void Timer_WokenThenPutToSleep_ShowsItsStartThenItsFinishMessage()
        {
            // Clicking OK dismisses the start message, so the finish message read afterwards comes
            // from the sleep.
            Admin();
            Configure(Timer, ("inputFieldDuration", "60"), ("inputFieldStartMessage", "Go!"), ("inputFieldFinishMessage", "Time is up"));
            WakeUp(Timer);
            Assert.Equal("Go!", Text(Message));
            Click("messagePopup/buttonOk");

            PutToSleep(Timer);

            Assert.Equal("Time is up", Text(Message));
            Assert.Equal(60, StoredSettings<TimerSettings>(Timer).Duration);
        }

        [Fact]
        public void Snowballs_Woken_CountsEachHitIntoTheBoard_OnlyWhileRunning()
        {
            // A hit before waking stores no board; the two hits after waking count 17 each, giving
            // 34.
            Admin();
            Configure(Snowballs);
            SnowballsModule.ProcessHit(null);
            Assert.Null(Board(Snowballs));

            WakeUp(Snowballs);
            SnowballsModule.ProcessHit(null);
            SnowballsModule.ProcessHit(null);
            EngineLoop.Frames(FramesPerAction);

            Assert.Equal(new[] { 2f * 17 }, Board(Snowballs).Rows.Single().Scores);
        }

        #endregion

        #region Start, stop, settings

        [Fact]
        public void ActivityItem_WakesOnlyWithSettings_EditsSettingsOnlyAsleep_AndSleepTakesItOffTheServerList()
        {
            // Wake is offered only once settings are sent, and Settings only while asleep;
            // shared/5 lists the timer while awake and nothing after sleep.
            Admin();
            Assert.False(IsShown(Row(Timer) + "buttonWakeUp"));
            Configure(Timer);
            Assert.True(IsShown(Row(Timer) + "buttonWakeUp"));

            WakeUp(Timer);
            Assert.False(IsShown(Row(Timer) + "buttonSettings"));
            Assert.Equal(new[] { Timer }, Stored<ActivitiesData>("shared/5").NonSleepingActivities.Select(a => a.ActivityId));

            PutToSleep(Timer);
            Assert.True(IsShown(Row(Timer) + "buttonWakeUp"));
            Assert.True(IsShown(Row(Timer) + "buttonSettings"));
            Assert.Empty(Stored<ActivitiesData>("shared/5").NonSleepingActivities);
            Assert.Equal(ActivityState.Sleeping, ActivitiesModel.GetActivityState(Timer));
        }

        [Theory]
        [InlineData(true, ActivityState.Running)]
        [InlineData(false, ActivityState.PreparingToRun)]
        public void ActivityAwakeOnTheServer_RunsAtEntryOnlyOnceItsSettingsArrive(bool withSettings, ActivityState state)
        {
            // Without settings the timer waits in PreparingToRun and shows no start message.
            EnterGame(server: () =>
            {
                ServerRuns(Timer);
                if (withSettings) Store("activities/9/data/1", new TimerSettings { ActivityId = Timer, DataId = 1, Version = 1, StartMessage = "Go!" });
            });

            Assert.Equal(state, ActivitiesModel.GetActivityState(Timer));
            Assert.Equal(withSettings, IsShown(Message) && Text(Message) == "Go!");
        }

        [Fact]
        public void ActivityAwakeOnTheServer_StartsOnce_WhenItsSettingsArriveAgain()
        {
            // Settings arriving again with version 2 must not restart the timer: no second start
            // message, and it stays Running.
            EnterGame(server: () => ServerRuns(Timer));
            string channel = ChannelsUtil.GetServerActivityChannelName(Timer, 1);
            using var admin = new PeerClient(777, channel);

            void SendSettings(int version)
            {
                admin.Publish(channel, new TimerSettings { ActivityId = Timer, DataId = 1, Version = version, StartMessage = "Go!" });
                Wait(1f);
            }

            SendSettings(1);
            Assert.Equal("Go!", Text(Message));
            Click("messagePopup/buttonOk");

            SendSettings(2);
            Assert.False(IsShown(Message));
            Assert.Equal(ActivityState.Running, ActivitiesModel.GetActivityState(Timer));
        }

        [Fact]
        public void ActivityLeftOffTheServerList_FinishesItsRunForThePlayer()
        {
            EnterGame(server: () =>
            {
                ServerRuns(Timer);
                Store("activities/9/data/1", new TimerSettings { ActivityId = Timer, DataId = 1, Version = 1, FinishMessage = "Time is up" });
            });
            Assert.Equal(ActivityState.Running, ActivitiesModel.GetActivityState(Timer));

            // Version 2 lists nothing awake, so the player finishes the timer's run on the next
            // fetch of the list.
            Store("shared/5", new ActivitiesData { Version = 2 });
            // The list is fetched again every 20 s (EventSettingsData.RequestServerInterval).
            Wait(21f);

            Assert.Equal(ActivityState.Sleeping, ActivitiesModel.GetActivityState(Timer));
            Assert.Equal("Time is up", Text(Message));
        }

        [Theory]
        [InlineData(Timer, "inputFieldDuration", "1.5")]
        [InlineData(Diagram, "inputFieldQuestionTimeLimit", "")]
        [InlineData(Lottery, "inputFieldAddMax", "many")]
        [InlineData(Snowballs, "inputFieldNumRows", "300")]
        public void SettingsPanel_ANumberThatDoesNotParse_SendsNothing(int id, string field, string text)
        {
            // Each text fails to parse for its field; the send click throws, and reading the
            // settings back as a dictionary finds nothing stored.
            Admin();
            string panel = OpenSettings(id);
            Type(panel + "/" + field, text);

            Assert.ThrowsAny<Exception>(() => Click(panel + "/buttonSend"));
            EngineLoop.Frames(FramesPerAction);

            Assert.Null(StoredSettings<Dictionary<string, object>>(id));
        }

        [Fact]
        public void SettingsPanel_OneOpenAtATime_ReopenedShowsWhatWasSent()
        {
            // Opening the theme's settings hides the diagram's panel; reopening the diagram's
            // shows the answers that were sent.
            Admin();
            string panel = OpenSettings(Diagram);
            Click(panel + "/toggleCanSelectMany");
            Type(panel + "/inputFieldAnswers", "Red\nBlue");
            Click(panel + "/buttonSend");

            Assert.Equal("ThemeSettingsSubview", OpenSettings(Theme));
            Assert.False(IsShown(panel));
            OpenSettings(Diagram);

            Assert.Equal("Red\nBlue", InputText(panel + "/inputFieldAnswers"));
            Assert.True(StoredSettings<DiagramPollSettings>(Diagram).CanSelectMany);
        }

        #endregion

        #region Scoreboard

        [Fact]
        public void ScoreboardSettings_ScoresAddAndRemoveKeepingOne_AndAreSentAsLists()
        {
            // With one score, Remove is hidden; two adds and one remove leave two. The first keeps
            // its defaults, Default and 17; the second is set to Time and 5.
            Admin();
            string panel = OpenSettings(Snowballs);
            Assert.False(IsShown(panel + "/buttonRemoveScore"));
            Click(panel + "/buttonAddScore");
            Click(panel + "/buttonAddScore");
            Click(panel + "/buttonRemoveScore");
            Assert.True(IsShown(panel + "/buttonRemoveScore"));

            Start.Program.Select(Start.Program.Find("containerScores/scoreKindPrefab#2"), (int)ScoreKind.Time);
            Type("containerScores/visual2ScorePrefab#2", "5");
            Click(panel + "/buttonSend");

            var settings = StoredSettings<SnowballsSettings>(Snowballs);
            Assert.Equal(new short[] { (short)ScoreKind.Default, (short)ScoreKind.Time }, settings.ScoreKindsValues);
            Assert.Equal(new short[] { 17, 5 }, settings.V2S);
            Click(panel + "/buttonRemoveScore");
            Assert.False(IsShown(panel + "/buttonRemoveScore"));
        }

        [Theory]
        [InlineData(false, new[] { 1, 0 })]
        [InlineData(true, new[] { 0 })]
        public void Scoreboard_OwnScoreJoinsTheSavedRowsInOrderUpToNumRows_OrStartsAnewOnReset(bool reset, int[] owners)
        {
            // Clicking toggleToResetScoreboard turns the reset off, keeping the saved rows. With
            // NumRows 2 the rows 50 (owner 1), 17 (own, one hit) and 5 (owner 2) keep the first
            // two; with the reset on, only the player's row is left.
            Admin();
            StoreBoard(Snowballs, (1, 50f), (2, 5f));
            var fields = new List<(string, string)> { ("inputFieldNumRows", "2") };
            if (!reset) fields.Add(("toggleToResetScoreboard", null));
            Configure(Snowballs, fields.ToArray());
            WakeUp(Snowballs);

            SnowballsModule.ProcessHit(null);
            EngineLoop.Frames(FramesPerAction);

            Assert.Equal(owners.Select(o => o == 0 ? UsersModel.CurrentUserId : o), Board(Snowballs).Rows.Select(r => r.OwnerId));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Lottery_StoppedBeforeTheDrawOrOutscored_TellsNoWinner(bool stopEarly, bool rival)
        {
            // Rival's 1,000,000 stays on the board because the toggle click keeps saved rows;
            // either way the player's own row must still be on the board.
            Admin();
            if (rival) StoreBoard(Lottery, (1, 1000000f));
            var fields = new List<(string, string)> { ("inputFieldMinDuration", "1"), ("inputFieldAddChance", "1"), ("inputFieldDelayWinners", "2"),
                ("inputFieldWinnerMessageId", "You won") };
            if (rival) fields.Add(("toggleToResetScoreboard", null));
            Configure(Lottery, fields.ToArray());
            WakeUp(Lottery);
            if (stopEarly) PutToSleep(Lottery);

            Wait(4f);

            Assert.False(IsShown(Message) && Text(Message) == "You won");
            Assert.Contains(Board(Lottery).Rows, r => r.OwnerId == UsersModel.CurrentUserId);
        }

        #endregion

        #region Marketing

        /// <summary>
        /// Gathers formatted log lines so the test can look for the Application.OpenURL line;
        /// exceptions are dropped.
        /// </summary>
        private sealed class Logs : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogFormat(LogType logType, Object context, string format, params object[] args) => Lines.Add(string.Format(format, args));
            public void LogException(Exception exception, Object context) { }
        }

        /// <summary>
        /// Finds the marketing row by its shown name rather than by a row index.
        /// </summary>
        private static void ClickMarketing(string button)
        {
            ActivityItem item = Object.FindObjectsOfType<ActivityItem>().Single(i => i.transform.Find("textName").GetComponent<TMP_Text>().text == "Marketing link");
            Start.Program.Click(item.transform.Find(button).gameObject);
            Wait(1f);
        }

        [Theory]
        [InlineData(true, 1, true, false)]
        [InlineData(true, 0, false, true)]
        [InlineData(false, 1, false, false)]
        [InlineData(true, 2, true, false, 1)]
        [InlineData(true, 2, false, false, 2)]
        public void Marketing_ThePlayerEnteringTheTrigger_OpensTheLinkInTheBrowserSet_OnlyWhileItRuns(bool running, int browser, bool url, bool inApp, int dialogButton = -1)
        {
            // Cases: running with browser 1 opens the URL; browser 0 opens the in-app browsing
            // popup; asleep opens nothing. Browser 2 with the popup toggle left as is shows a
            // dialog, where button 1 opens the URL and button 2 opens nothing.
            Admin();
            ClickMarketing("buttonSettings");
            Type("UrlSettingsSubview/inputUrl", "https://example.org/shop");
            Start.Program.Select(Start.Program.Find("UrlSettingsSubview/dropdownBrowser"), browser);
            if (dialogButton < 0) Click("UrlSettingsSubview/toggleToShowPopup");
            Click("UrlSettingsSubview/buttonSend");
            Click("UrlSettingsSubview/buttonBackground");
            ClickMarketing("buttonWakeUp");
            if (!running) ClickMarketing("buttonSleep");
            var logs = new Logs();
            // The logger's handler is swapped only around the teleport, and restored in finally so
            // a failing assert cannot leave later tests logging here.
            ILogHandler console = Debug.unityLogger.logHandler;
            Debug.unityLogger.logHandler = logs;
            try
            {
                Wait(1f);
                // Nothing may be opened before the player enters the trigger.
                Assert.DoesNotContain(logs.Lines, l => l.Contains("OpenURL"));
                CharacterModule.TeleportMe(Expo);
                Wait(1f);
                if (dialogButton >= 0)
                {
                    Start.Program.Click(ActiveSubview<DialogPopupSubview>().GetComponentsInChildren<DialogItem>()[dialogButton].GetComponentInChildren<Button>().gameObject);
                    Wait(1f);
                }
            }
            finally { Debug.unityLogger.logHandler = console; }

            Assert.Equal(url, logs.Lines.Contains("Application.OpenURL: https://example.org/shop"));
            Assert.Equal(inApp, ActiveSubview<NativeBrowsingPopupSubview>() != null);
        }

        #endregion
    }
}
