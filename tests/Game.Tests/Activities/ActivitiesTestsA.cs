using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Models.Scoreboard.Data;
using SelviVio.Runtime.Activities.Modules.Polls;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Modules.Questions.Model;
using SelviVio.Runtime.Activities.Modules.Snowballs;
using SelviVio.Runtime.Activities.Modules.Snowballs.Model.Data;
using SelviVio.Runtime.Activities.Modules.Timer.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// The activities of the polls, questions, lottery, timer and snowballs modules as an admin runs them from the
    /// admin panel's list of activities (ids as in event-world.json), and the rules of that list and its settings.
    /// </summary>
    public class ActivitiesTestsA : EngineTest
    {
        private const int Diagram = 0, Table = 1, FigureColour = 2, Pictures = 3, Matrix = 4, Final = 5, Theme = 6,
            Contest = 7, Lottery = 8, Timer = 9, Snowballs = 10;

        private const string Message = "messagePopup/textContent";

        // The list shows the activities of the default kind by id; ids 0..12 are the first rows.
        private static string Row(int id) => "itemPrefab#" + (id + 1) + "/";

        private static void Admin(Action server = null)
        {
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin), server);
            Press(KeyCode.O);
            Click("buttonActivitiesDefault");
        }

        private static string OpenSettings(int id)
        {
            Click(Row(id) + "buttonSettings");
            return Object.FindObjectOfType<BaseSettingsSubview>().name;
        }

        // Fills the activity's settings panel (a toggle... field is clicked), sends it and closes it.
        private static void Configure(int id, params (string field, string text)[] fields)
        {
            string panel = OpenSettings(id);
            foreach (var (field, text) in fields)
                if (field.StartsWith("toggle", StringComparison.Ordinal)) Click(panel + "/" + field);
                else Type(panel + "/" + field, text);
            Click(panel + "/buttonSend");
            Click(panel + "/buttonBackground");
        }

        private static void WakeUp(int id)
        {
            Click(Row(id) + "buttonWakeUp");
            Wait(1f);
        }

        private static void PutToSleep(int id)
        {
            Click(Row(id) + "buttonSleep");
            Wait(1f);
        }

        private static string Doc(string path) => "eventsRelated/" + EventId + "/" + path;

        private static void Store(string path, object data) => Server.Document(Doc(path)).SetAsync(data).Wait();

        private static T Stored<T>(string path) => Server.Document(Doc(path)).GetSnapshotAsync().Result.ConvertTo<T>();

        private static T StoredSettings<T>(int id) => Stored<T>("activities/" + id + "/data/1");

        private static ScoreboardData Board(int id) => Stored<ScoreboardData>("activities/" + id + "/data/2");

        private static void StoreBoard(int id, params (int owner, float score)[] rows) =>
            Store("activities/" + id + "/data/2", new ScoreboardData
            {
                ActivityId = id, DataId = 2, Version = 1,
                Rows = rows.Select(r => new ScoreboardRowData { OwnerId = r.owner, OwnerName = "P" + r.owner, Scores = new[] { r.score } }).ToList()
            });

        private static void ServerRuns(int id) =>
            Store("shared/5", new ActivitiesData { Version = 1, NonSleepingActivities = { new ActivityData { ActivityId = id } } });

        #region One run of each activity

        [Fact]
        public void DiagramPoll_SentAndWoken_OpensForThePlayerWithTheQuestionAsSent()
        {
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

        [Fact]
        public void FigureColourPoll_Woken_OpensOnlyWhenTheTeamStartsIt()
        {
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
            Admin();
            Assert.False(IsShown(Row(id) + "buttonSettings"));

            WakeUp(id);

            Assert.True(IsShown(poll));
            Assert.True(IsShown(Row(id) + "buttonSleep"));
        }

        [Fact]
        public void FinalPoll_Woken_RunsAfterItsDelay_AndStoresTheRunInTheUsersRecord()
        {
            Admin();
            WakeUp(Final);
            string record = "users/" + UsersModel.CurrentUserId + "/data/0";

            Wait(7f);
            Assert.Null(Stored<UniversalServerUserData>(record));
            Wait(3f);

            Assert.Equal(ActivityTimeUtil.GetActivityStartId(Final), Stored<UniversalServerUserData>(record).Data.Long);
        }

        [Fact]
        public void Theme_SentAndWoken_RunsButGivesNoThemeToAPlayerOutsideTheGroups()
        {
            Admin();
            Configure(Theme, ("inputFieldTitle", "Topic"), ("inputFieldIndexOffset", "1"), ("inputFieldThemes", "Cats\nDogs"));
            WakeUp(Theme);

            Assert.Equal(ActivityState.Running, ActivitiesModel.GetActivityState(Theme));
            Assert.False(IsShown("themeSubview"));
            var settings = StoredSettings<ThemeSettings>(Theme);
            Assert.Equal(new[] { "Cats", "Dogs" }, settings.Themes);
            Assert.Equal(1, settings.IndexOffset);
        }

        [Fact]
        public void Contest_Woken_OpensForThePlayerWhenActivated_AndNotBefore()
        {
            Admin();
            Configure(Contest, ("inputFieldNumWinners", "3"));
            QuestionsModel.DispatchWantActivateContest();
            EngineLoop.Frames(FramesPerAction);
            Assert.False(IsShown("contestSubview"));

            WakeUp(Contest);
            QuestionsModel.DispatchWantActivateContest();
            EngineLoop.Frames(FramesPerAction);

            Assert.True(IsShown("contestSubview"));
        }

        [Fact]
        public void Lottery_Woken_RollsScoresIntoTheBoard_ThenTellsTheWinner()
        {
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
            EnterGame(server: () =>
            {
                ServerRuns(Timer);
                if (withSettings) Store("activities/9/data/1", new TimerSettings { ActivityId = Timer, DataId = 1, Version = 1, StartMessage = "Go!" });
            });

            Assert.Equal(state, ActivitiesModel.GetActivityState(Timer));
            Assert.Equal(withSettings, IsShown(Message) && Text(Message) == "Go!");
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
            Admin();
            if (rival) StoreBoard(Lottery, (1, 1000000f));
            var fields = new List<(string, string)> { ("inputFieldMinDuration", "1"), ("inputFieldAddChance", "1"), ("inputFieldDelayWinners", "2"),
                ("inputFieldWinnerMessageId", "You won") };
            if (rival) fields.Add(("toggleToResetScoreboard", null));
            Configure(Lottery, fields.ToArray());
            WakeUp(Lottery);
            if (stopEarly) PutToSleep(Lottery);

            Wait(4f);

            Assert.False(IsShown(Message));
            Assert.Contains(Board(Lottery).Rows, r => r.OwnerId == UsersModel.CurrentUserId);
        }

        #endregion
    }
}
