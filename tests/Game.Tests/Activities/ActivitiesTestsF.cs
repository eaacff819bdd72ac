/*
 * Tests of what the game screen shows while an admin runs activities: scores and their gains,
 * contest and lottery finishes, poll result panels and the network data sent for a thrown
 * snowball. Each test enters as admin, stores settings for one activity where needed, wakes it,
 * acts as the player, and then reads texts, roles or the serialized stream. `Choose`, `Answer` and
 * `Texts` work as a small layer over the answer popups and the result panels, reading and clicking
 * objects found in the scene hierarchy.
 */
using System.Globalization;
using System.Linq;
using Photon.Pun;
using SelviVio.Runtime.Activities.Modules.Gathering.Components;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.FigureColor;
using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Snowballs.Components;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Activities.ActivitiesDriver;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// What the game screen shows of the activities' results while an admin runs them: the own score, its gain and the
    /// board of an activity with a scoreboard and the message at its finish, the contest on its shipped settings, the
    /// lottery's winner, the result panels of the diagram, table and figure-colour polls, the matrix poll's result and
    /// the thrown snowballs sent with the player's character.
    /// </summary>
    public class ActivitiesTestsF : EngineTest
    {
        /// <summary>
        /// Passed to `EnterAsAdmin` in the figure-colour test, which then expects the team entry
        /// named "Vip".
        /// </summary>
        private const int Vip = 15;
        private const string Message = "messagePopup/textContent";

        /// <summary>
        /// Finds the answer whose grandparent is the named popup and whose text matches, and then
        /// clicks the given toggle; `toggleMany` is used for answers that allow more than one
        /// choice.
        /// </summary>
        private static void Choose(string popup, string text, string control = "toggleOne")
        {
            var answer = Object.FindObjectsOfType<AnswerItem>()
                .Single(i => i.transform.parent.parent.name == popup && i.transform.Find("text").GetComponent<TMP_Text>().text == text);
            Start.Program.Click(answer.transform.Find(control).gameObject);
            EngineLoop.Frames(FramesPerAction);
        }

        /// <summary>
        /// Chooses each answer in turn and moves on with Next, one page per answer.
        /// </summary>
        private static void Answer(string popup, params string[] answers)
        {
            foreach (string answer in answers)
            {
                Choose(popup, answer);
                Click(popup + "/buttonNext");
            }
        }

        /// <summary>
        /// Lists each text as its object name and its text in hierarchy order, such as "textScore
        /// 3", so one assertion covers both layout and values.
        /// </summary>
        private static string[] Texts(string path) =>
            Start.Program.Find(path).GetComponentsInChildren<TMP_Text>().Select(t => t.name + " " + t.text).ToArray();

        #region Scores

        [Fact]
        public void Scores_WhileAnActivityRuns_TheHudShowsTheOwnScoreItsGainAndTheBoard_AndTheFinishTellsTheScore()
        {
            const string scores = "GameplayScreen/scoresGatheringShown/scoresGathering/";
            EnterAsAdmin("Default");
            // A spawn multiplier of 1 is stored before the wake, and the score panel is expected
            // to stay hidden until the activity runs.
            SendSettings("Gathering", "GatheringSettingsSubview", ("inputFieldSpawnMultiplier", "1"));
            Assert.False(IsShown(scores + "ownScore"));
            ClickItem("Gathering", "buttonWakeUp");
            Assert.Equal("0", Text(scores + "ownScore/textScore"));
            Assert.False(IsShown(scores + "scoreboard/view"));

            // Walks to the item furthest along x, and the score is expected to change within one
            // second.
            var item = Object.FindObjectsOfType<GatheringItem>().OrderByDescending(i => i.transform.position.x).First();
            WalkTo(item.transform);
            Wait(1f);
            string score = Text(scores + "ownScore/textScore");
            Assert.NotEqual("0", score);
            Assert.Equal(score, Text(scores + "ownScoreDelta/scoreDelta/textScoreDelta"));
            // The first gain equals the whole score, and the gathering board leaves its second
            // score column empty.
            Assert.Equal(new[] { "textScore1 " + score, "textScore2 ", "textName " + Name }, Texts(scores + "scoreboard/view/rows/row"));
            // Two more seconds are expected to hide the gain display again.
            Wait(2f);
            Assert.False(IsShown(scores + "ownScoreDelta/scoreDelta"));

            WalkTo(Object.FindObjectsOfType<GatheringItem>().OrderByDescending(i => i.transform.position.x).First().transform);
            Wait(1f);
            string total = Text(scores + "ownScore/textScore");
            // Parsed and printed with the invariant culture so the expected gain matches the
            // display; for scores "2" and "5" it expects "3".
            float gain = float.Parse(total, CultureInfo.InvariantCulture) - float.Parse(score, CultureInfo.InvariantCulture);
            Assert.Equal(gain.ToString(CultureInfo.InvariantCulture), Text(scores + "ownScoreDelta/scoreDelta/textScoreDelta"));

            ClickItem("Gathering", "buttonSleep");
            Assert.False(IsShown(scores + "ownScore"));
            Assert.Equal("It is over. Your score: " + total, Text(Message));
        }

        [Fact]
        public void Contest_OnTheShippedSettings_EndsWithScoreAndTime_OnTheBoard_AndItsFinishNamesTheWinner_ThenTheNextRoundStartsAnew()
        {
            const string scores = "GameplayScreen/scoresContestShown/scoresContest/", page = "contestSubview/pageContainer/";
            EnterAsAdmin("Default");
            ClickItem("Questions contest", "buttonSettings");
            // "#2" picks the second instance of the score prefab, and its shipped value is
            // expected to be 1000.
            Assert.Equal("1000", InputText("containerScores/visual2ScorePrefab#2"));
            Click("ContestSettingsSubview/buttonBackground");
            ClickItem("Questions contest", "buttonWakeUp");

            // The answers 2, 1 and 1 are given one second apart on the shipped questions and are
            // expected to score 5.
            foreach (int answer in new[] { 2, 1, 1 })
            {
                Wait(1f);
                Click(page + "answersContainerPrefab(Clone)/answerPrefab(Clone)#" + answer + "/button");
            }

            Assert.Equal("5", Text("gameObjectResult/textResult"));
            string time = Text("gameObjectResult/textTime");
            // "00:0" requires the elapsed time to be under ten seconds.
            Assert.StartsWith("00:0", time);
            Assert.Equal("5", Text(scores + "ownScore/textScore"));
            // The contest board puts the time in the first column and the score in the second.
            Assert.Equal(new[] { "textScore1 " + time, "textScore2 5", "textName " + Name }, Texts(scores + "scoreboard/view/rows/row"));
            Click("gameObjectResult/buttonFinish");
            ClickItem("Questions contest", "buttonSleep");
            Assert.Equal("It is over. The winners: " + Name + " (" + Email + ")", Text(Message));

            // A second wake is expected to start from the first question with the earlier result
            // cleared.
            ClickItem("Questions contest", "buttonWakeUp");
            Assert.Equal("Which planet is the largest?", Text(page + "questionPrefab(Clone)/text"));
            Assert.False(IsShown("gameObjectResult/textResult") || IsShown("gameObjectResult/textTime"));
        }

        [Fact]
        public void Lottery_TheWinner_IsToldWithTheDefaultMessage_AndGetsTheWinnersRole()
        {
            EnterAsAdmin("Default");
            // Minimum duration, added chance and winner delay of 1 let the lone player win within
            // the two-second wait.
            SendSettings("Lottery", "LotterySettingsSubview", ("inputFieldMinDuration", "1"), ("inputFieldAddChance", "1"), ("inputFieldDelayWinners", "1"));
            Assert.False(UsersModel.HasCurrentRole(PlayerRoleIds.Reserved));
            ClickItem("Lottery", "buttonWakeUp");
            Wait(2f);

            Assert.Equal("You have won the lottery!", Text(Message));
            Assert.True(UsersModel.HasCurrentRole(PlayerRoleIds.Reserved));
        }

        #endregion

        #region Poll results

        [Fact]
        public void DiagramPoll_AfterItsDelay_ShowsTheShareOfEachAnswer()
        {
            const string result = "GameplayScreen/diagramResultShown/diagramResult/gameObjectContainer";
            EnterAsAdmin("Default");
            SendSettings("Poll: diagram", "DiagramPollSettingsSubview", ("inputFieldQuestion", "Best colour?"), ("inputFieldAnswers", "Red\nBlue"),
                ("inputFieldDelayBefore", "5"));
            ClickItem("Poll: diagram", "buttonWakeUp");
            Answer("diagramSubview", "Blue");
            Click("diagramSubview/buttonFinish");
            Assert.False(IsShown(result));

            Wait(4f);

            // The single vote for Blue gives Blue 100.0% and Red 0.0%, each shown before its
            // legend.
            Assert.Equal(new[] { "textQuestion Best colour?", "textPercent 0.0%", "textLegend Red", "textPercent 100.0%", "textLegend Blue" }, Texts(result));
        }

        [Fact]
        public void TablePoll_AfterItsDelay_ShowsThePlayersScoreAndTime()
        {
            const string result = "GameplayScreen/tableResultShown/tableResult/gameObjectContainer";
            EnterAsAdmin("Default");
            SendSettings("Poll: table", "TablePollSettingsSubview", ("inputFieldDelayBefore", "5"));
            ClickItem("Poll: table", "buttonWakeUp");
            Answer("tableSubview", "A lot");
            // The second page takes several answers, so it uses the many-choice toggle.
            Choose("tableSubview", "Business", "toggleMany");
            Click("tableSubview/buttonNext");
            Click("tableSubview/buttonFinish");
            Assert.False(IsShown(result));

            Wait(4f);

            string[] row = Texts(result);
            // The row is expected to read score, time and name; the time is checked apart because
            // only its prefix is fixed.
            Assert.Equal(new[] { "textScore 3", "textName " + Name }, new[] { row[0], row[2] });
            Assert.StartsWith("textTime 00:0", row[1]);
        }

        [Fact]
        public void FigureColourPoll_AfterItsDelay_ShowsTheCaptainsFigureInItsColour_ByTeam()
        {
            EnterAsAdmin("Default", Vip);
            SendSettings("Poll: figure colour", "FigureColorPollSettingsSubview", ("inputFieldDelayBefore", "3"));
            ClickItem("Poll: figure colour", "buttonWakeUp");
            WalkTo(Object.FindObjectOfType<FigureColorPollActivity>().transform.Find("teamStart"));
            // Chooses the pictures with indices 1 and 2, and no result figure is expected before
            // the delay has passed.
            foreach (int index in new[] { 1, 2 })
            {
                Start.Program.Click(Object.FindObjectsOfType<PictureAnswerItem>().Single(p => p.Index == index).transform.Find("button").gameObject);
                EngineLoop.Frames(FramesPerAction);
            }
            Assert.Null(Object.FindObjectOfType<FigureColorItem>());

            Wait(2f);

            var figure = Object.FindObjectOfType<FigureColorItem>().GetComponentInChildren<Image>();
            // Expects the captain's figure sprite "Square" in the chosen colour for the team.
            Assert.Equal(("Square", new Color(0.12f, 0.53f, 0.9f, 1f)), (figure.sprite.name, figure.color));
            Assert.Equal("Vip", Text("figureColorResult/gameObjectContainer/transformItemsContainer/itemPrefab/textName"));
        }

        [Theory]
        [InlineData("Morning", "Tea", "You are an early tea drinker.")]
        [InlineData("Evening", "Coffee", "You are a night owl with coffee.")]
        public void MatrixPoll_TheAnswers_ShowTheirResult(string first, string second, string result)
        {
            EnterAsAdmin("Default");
            ClickItem("Poll: matrix", "buttonWakeUp");

            // The two answers together pick the result text, as the two cases show.
            Answer("matrixSubview", first, second);

            Assert.Equal(result, Text("matrixSubview/textResult"));
        }

        #endregion

        [Fact]
        public void Snowballs_AThrownBall_IsSentWithThePlayersCharacter_ToMirrorItForTheOthers()
        {
            EnterAsAdmin("Default");
            SendSettings("Snowballs", "SnowballsSettingsSubview");
            ClickItem("Snowballs", "buttonWakeUp");
            var character = CharacterModule.GetMyLocalCharacter();
            var ball = character.GetComponentInChildren<SnowballsEntity>().transform.Find("snowball1");
            var launcher = Object.FindObjectOfType<SnowballLauncher>();
            ((IPointerDownHandler)launcher).OnPointerDown(new PointerEventData(EventSystem.current));
            Wait(1.3f);
            ((IPointerUpHandler)launcher).OnPointerUp(new PointerEventData(EventSystem.current));
            Wait(0.5f);

            // What the view of the player's character writes for the network, its observers in their order.
            var stream = new PhotonStream(true, null);
            // A writing stream collects what every observed component of the character's view
            // sends, in the view's order.
            foreach (var observer in character.PhotonView.ObservedComponents) ((IPunObservable)observer).OnPhotonSerializeView(stream, default);

            // Values before the first bool are skipped, so the check starts where the snowball
            // data begins: a thrown flag, a second flag, the ball position, two more flags and a
            // zero vector.
            var sent = stream.ToArray().SkipWhile(o => !(o is bool)).ToArray();
            Assert.Equal(new object[] { true, false, ball.position, false, false, Vector3.zero }, sent.Take(6));
        }
    }
}
