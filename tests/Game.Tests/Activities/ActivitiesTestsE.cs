/*
 * Drives the running game through the shared drivers. Each test enters as an admin, sends an
 * activity's settings and wakes it from its panel. It then moves the local character with WalkTo
 * and WalkAway and checks scene objects found by type or path, the scoreboard and shared data.
 * Fixed waits give the world time to react before each assertion, so the order of walk, wait and
 * assert is part of what each test checks. The gathering helpers read a private score field by
 * reflection and pick the most isolated item, so that one walk collects exactly one item.
 */
using System.Linq;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Modules.Flipchart.Components;
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Activities.Modules.Gathering.Components;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Snowballs.Components;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Modules.Navigation;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.Activities.ActivitiesDriver;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// The world parts of single activities (activity-parts.json): the gathering's items in their location, the
    /// flipchart's stands and result boards, the team start of the figure-colour poll and the snowballs on the player's
    /// character, reached by the player's character walking to them while an admin runs the activity.
    /// </summary>
    public class ActivitiesTestsE : EngineTest
    {
        /// <summary>
        /// Activity ids, as passed to the scoreboard and to the start-id calls.
        /// </summary>
        private const int FigureColour = 2, Flipchart = 12, Gathering = 18;
        /// <summary>
        /// Garden is a location id for NavigationModule and StartSpawn a teleport target; Business
        /// and Vip go to EnterAsAdmin as its second argument, and Business also goes into the
        /// flipchart result data id.
        /// </summary>
        private const int Garden = 4, StartSpawn = 1, Business = 14, Vip = 15;

        /// <summary>
        /// Teleports the character back to the start spawn so that it leaves the spot it stood at;
        /// the half-second wait lets the leaving take effect before the next step.
        /// </summary>
        private static void WalkAway()
        {
            CharacterModule.TeleportMe(StartSpawn);
            Wait(0.5f);
        }

        #region Gathering

        /// <summary>
        /// Queried again on each use, so a count reflects items deactivated or removed since the
        /// last read; FindObjectsOfType skips inactive objects, so a gathered, deactivated item no
        /// longer counts.
        /// </summary>
        private static GatheringItem[] Items => Object.FindObjectsOfType<GatheringItem>();

        /// <summary>
        /// Reads the private _scoreToAdd field by reflection as the score the item adds when
        /// gathered; this fails if the field is renamed or is not an int.
        /// </summary>
        private static int Score(GatheringItem item) =>
            (int)typeof(GatheringItem).GetField("_scoreToAdd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item);

        // The item farthest from the others, so that the character stands at it alone.
        private static GatheringItem Loneliest() => Items.OrderByDescending(i =>
            Items.Where(o => o != i).Select(o => Vector3.Distance(o.transform.position, i.transform.position)).DefaultIfEmpty(100f).Min()).First();

        /// <summary>
        /// Enters as admin, sets the spawn multiplier and wakes the gathering; the multiplier is
        /// text because it is typed into an input field.
        /// </summary>
        private static void WakeGathering(string multiplier)
        {
            EnterAsAdmin("Default");
            SendSettings("Gathering", "GatheringSettingsSubview", ("inputFieldSpawnMultiplier", multiplier));
            ClickItem("Gathering", "buttonWakeUp");
        }

        /// <summary>
        /// At multiplier 1, twelve items are spawned under the garden location. Gathering the
        /// loneliest adds its own score to the player's visual score and deactivates it, leaving
        /// eleven, and sleep then removes the rest.
        /// </summary>
        [Fact]
        public void Gathering_Woken_SpawnsItsItemsInTheGarden_ThePlayerAtOneGathersItForItsScore_AndSleepTakesThemAway()
        {
            WakeGathering("1");
            Assert.Equal(12, Items.Length);
            Assert.All(Items, i => Assert.Equal(NavigationModule.GetLocationTransform(Garden), i.transform.parent));
            // Read before gathering so that the check compares the difference, not an absolute
            // score.
            float before = ScoreboardModel.GetOwnVisualScore(Gathering);

            var item = Loneliest();
            // Captured before walking, because the item is deactivated once it is gathered.
            int score = Score(item);
            WalkTo(item.transform);
            // Gives the pickup and the score update time to land before the checks.
            Wait(1.5f);

            Assert.Equal(before + score, ScoreboardModel.GetOwnVisualScore(Gathering));
            Assert.False(item.gameObject.activeInHierarchy);
            Assert.Equal(11, Items.Length);
            ClickItem("Gathering", "buttonSleep");
            Assert.Empty(Items);
        }

        /// <summary>
        /// Each case gives the multiplier, how many items are gathered one by one, and how many
        /// items are expected to be left. At 0.625, gathering nothing leaves 8. At 0.25, one pickup
        /// leaves 2 but two pickups leave 3, so the count went up again between them.
        /// </summary>
        [Theory]
        [InlineData("0.625", 0, 8)]
        [InlineData("0.25", 1, 2)]
        [InlineData("0.25", 2, 3)]
        public void Gathering_TheGroupIsToppedUpByItsRespawnCount_OnlyWhenBothTheTotalAndTheGroupAreLow(string multiplier, int gathered, int left)
        {
            WakeGathering(multiplier);
            for (int i = 0; i < gathered; i++)
            {
                // Each pass picks the loneliest item again from those still active, and WalkAway
                // then moves the character off so the next walk starts from the spawn.
                WalkTo(Loneliest().transform);
                Wait(1.5f);
                WalkAway();
            }
            Assert.Equal(left, Items.Length);
        }

        #endregion

        #region Flipchart

        /// <summary>
        /// Finds a named child of the single flipchart activity, used both for team stands such as
        /// standBusiness and for result boards such as resultBusiness.
        /// </summary>
        private static Transform Stand(string name) => Object.FindObjectOfType<FlipchartActivity>().transform.Find(name);

        /// <summary>
        /// Sends the activities admin role id as the leader role and then wakes the flipchart; it
        /// does not enter the game itself, so callers must call EnterAsAdmin first.
        /// </summary>
        private static void WakeFlipchart()
        {
            SendSettings("Flipchart", "FlipchartSettingsSubview", ("inputFieldLeaderRole", PlayerRoleIds.ActivitiesAdmin.ToString()));
            ClickItem("Flipchart", "buttonWakeUp");
        }

        /// <summary>
        /// Walking to the stand before waking shows no popup. After waking, the same walk opens the
        /// popup with the question and five cards, and walking away closes it again.
        /// </summary>
        [Fact]
        public void Flipchart_ATeamMemberAtTheTeamsStand_OpensTheBoardWithItsCards_OnlyWhileItRuns()
        {
            EnterAsAdmin("Default", Business);
            WalkTo(Stand("standBusiness"));
            Assert.False(IsShown("popupSubview"));
            // Leaves the stand so that the later walk arrives at it afresh.
            WalkAway();

            WakeFlipchart();
            WalkTo(Stand("standBusiness"));
            Assert.True(IsShown("popupSubview"));
            Assert.Equal("Which steps make a good launch?", Text("popupSubview/textQuestion"));
            Assert.Equal(5, Object.FindObjectOfType<FlipchartEditingPopupSubview>().GetComponentsInChildren<FlipchartCard>().Length);
            WalkAway();
            Assert.False(IsShown("popupSubview"));
        }

        /// <summary>
        /// The player entered with Business, so the VIP stand keeps the popup closed even while the
        /// flipchart runs.
        /// </summary>
        [Fact]
        public void Flipchart_TheStandOfAnotherTeam_StaysClosed()
        {
            EnterAsAdmin("Default", Business);
            WakeFlipchart();
            WalkTo(Stand("standVip"));
            Assert.False(IsShown("popupSubview"));
        }

        /// <summary>
        /// run is added to the current activity start id: 0 gives this run's id and the board
        /// appears, while -1 gives an earlier id and the board stays hidden.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(-1, false)]
        public void Flipchart_TheResultBoard_ShowsTheTeamsResult_AfterItsDelay_OnlyWhenItIsOfThisRun(long run, bool shown)
        {
            EnterAsAdmin("Default", Business);
            WakeFlipchart();
            // Writes the team's results straight into shared data under data id 1000 plus the team
            // constant. Cards 0 and 4 are placed at the given positions, the first marked correct
            // and the second wrong.
            FirebaseService.SetShared(new FlipchartResultsData
            {
                DataId = 1000 + Business, ActivityStartId = FlipchartActivity.GetActivityStartId(Flipchart) + run,
                IndexesOfUserCards = { 0, 4 }, CardsPositionsX = { 10f, 20f }, CardsPositionsY = { -5f, -15f }, CardsResults = { true, false }, BackgroundSpriteIndex = 1
            }, null);
            Wait(0.5f);

            WalkTo(Stand("resultBusiness"));
            // Passing true lets GetComponentInChildren find the visualizer while it is inactive,
            // which it still is on arrival.
            var visualizer = Stand("resultBusiness").GetComponentInChildren<FlipchartResultsVisualizer>(true);
            Assert.False(visualizer.gameObject.activeInHierarchy);
            // The board is hidden right after arrival; 5.5 seconds later it is shown only when the
            // start id matches this run.
            Wait(5.5f);

            Assert.Equal(shown, visualizer.gameObject.activeInHierarchy);
            if (!shown) return;
            Assert.Equal("Business", visualizer.transform.Find("textTeam").GetComponent<TMP_Text>().text);
            // Card indexes 0 and 4 come out as these two cards; the (Clone) suffix added by
            // instantiation is stripped before comparing.
            Assert.Equal(new[] { "Test with users", "Collect feedback" }, visualizer.GetComponentsInChildren<FlipchartCard>().Select(c => c.name.Replace("(Clone)", "")));
            // Only one of the two CardsResults is true, so the correct count reads 1.
            Assert.Equal("1", visualizer.transform.Find("textCorrectsCount").GetComponent<TMP_Text>().text);
        }

        #endregion

        #region Team polls

        /// <summary>
        /// Clicks the button of the one picture item with the given index, then runs one action's
        /// worth of frames; Single throws if no item, or more than one, has that index.
        /// </summary>
        private static void ClickPicture(int index)
        {
            Start.Program.Click(Object.FindObjectsOfType<PictureAnswerItem>().Single(p => p.Index == index).transform.Find("button").gameObject);
            EngineLoop.Frames(FramesPerAction);
        }

        /// <summary>
        /// The VIP team's start spot does nothing before waking. After waking it opens the
        /// figure/colour view with three pictures; picking 1 changes the view to four pictures, and
        /// picking 2 closes it and writes both picks to the player's universal session.
        /// </summary>
        [Fact]
        public void FigureColourPoll_TheTeamAtItsStartSpot_OpensIt_AndTheCaptainsPickOfFigureAndColourIsSent()
        {
            EnterAsAdmin("Default", Vip);
            SendSettings("Poll: figure colour", "FigureColorPollSettingsSubview", ("inputFieldDelayBefore", "2"));
            var spot = Object.FindObjectOfType<FigureColorPollActivity>().transform.Find("teamStart");
            WalkTo(spot);
            Assert.False(IsShown("figureColorSubview"));
            WalkAway();

            ClickItem("Poll: figure colour", "buttonWakeUp");
            Assert.False(IsShown("figureColorSubview"));
            WalkTo(spot);
            Assert.True(IsShown("figureColorSubview"));
            Assert.Equal(3, Object.FindObjectsOfType<PictureAnswerItem>().Length);
            ClickPicture(1);
            Assert.Equal(4, Object.FindObjectsOfType<PictureAnswerItem>().Length);
            ClickPicture(2);

            Assert.False(IsShown("figureColorSubview"));
            // The two picks are stored in the order they were made, as the session's int array.
            Assert.Equal(new[] { 1, 2 }, UsersModel.CurrentUniversalSession.Data.IntArray);
            // The session's long carries the activity start id, which ties the answer to this run.
            Assert.Equal(ActivityTimeUtil.GetActivityStartId(FigureColour), UsersModel.CurrentUniversalSession.Data.Long);
        }

        /// <summary>
        /// With Business, clicking a picture shows a message popup, the view stays at three
        /// pictures and the session long is not set to this run's start id.
        /// </summary>
        [Fact]
        public void FigureColourPoll_ATeammateWhoIsNotTheCaptain_IsToldThatTheCaptainAnswers_AndSendsNothing()
        {
            EnterAsAdmin("Default", Business);
            SendSettings("Poll: figure colour", "FigureColorPollSettingsSubview", ("inputFieldDelayBefore", "2"));
            ClickItem("Poll: figure colour", "buttonWakeUp");
            WalkTo(Object.FindObjectOfType<FigureColorPollActivity>().transform.Find("teamStart"));

            ClickPicture(1);

            Assert.True(IsShown("messagePopup"));
            Assert.Equal(3, Object.FindObjectsOfType<PictureAnswerItem>().Length);
            Assert.NotEqual(ActivityTimeUtil.GetActivityStartId(FigureColour), UsersModel.CurrentUniversalSession.Data.Long);
        }

        #endregion

        #region Snowballs

        /// <summary>
        /// Pointer down starts the take: at 0.8 s the ball is still hidden, and by 1.2 s it is
        /// shown at the hand. Pointer up throws it, so 0.6 s later it is above the character and
        /// more than one unit ahead, and a second after that it is hidden again.
        /// </summary>
        [Fact]
        public void Snowballs_HoldingTheLauncher_TakesABallIntoTheHand_AndThrowsItForward_UntilItFallsBackToTheThrowHeight()
        {
            EnterAsAdmin("Default");
            SendSettings("Snowballs", "SnowballsSettingsSubview");
            ClickItem("Snowballs", "buttonWakeUp");
            var character = CharacterModule.GetMyLocalCharacter().transform;
            var ball = character.GetComponentInChildren<SnowballsEntity>().transform.Find("snowball1");
            var launcher = Object.FindObjectOfType<SnowballLauncher>();

            ((IPointerDownHandler)launcher).OnPointerDown(new PointerEventData(EventSystem.current));
            Wait(0.8f);
            Assert.False(ball.gameObject.activeSelf);
            Wait(0.4f);
            Assert.True(ball.gameObject.activeSelf);
            // Assert.Equal uses Vector3.Equals, an exact comparison, so the ball must sit exactly
            // at the hand's position.
            Assert.Equal(character.GetComponentInChildren<Animator>().transform.Find("Hand").position, ball.position);
            ((IPointerUpHandler)launcher).OnPointerUp(new PointerEventData(EventSystem.current));

            Wait(0.6f);
            Assert.True(ball.position.y > character.position.y);
            // The dot product with forward measures how far ahead the ball has travelled along the
            // character's facing, ignoring any sideways drift.
            Assert.True(Vector3.Dot(ball.position - character.position, character.forward) > 1f);
            Wait(1f);
            Assert.False(ball.gameObject.activeSelf);
        }

        #endregion
    }
}
