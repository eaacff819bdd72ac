using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Components.Items;
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Lottery.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Diagram;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.FigureColor;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Table;
using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Snowballs.Components;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;
using SelviVio.Runtime.App.Modules.Character.Components.Common.Features;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// What the game screen shows of the activities' results (SelviVio.Runtime/data/activity-parts.json): for each
    /// activity with a scoreboard, while it runs, the player's own score, the last gain (for a moment) and the board of
    /// the best rows, and at its finish the player's score or the winners; for the diagram, table and figure-colour
    /// polls, while they run, their result panels (the figure-colour one by team). Also the lottery's winner message and
    /// role, and the snowballs' mirror on the characters, which sends the player's balls and shows another's.
    /// </summary>
    internal static class ActivityResults
    {
        [Serializable]
        public class Scores
        {
            public string activity = string.Empty;
            public int scoreIndex = 0;
            public string finishMessage = string.Empty;
            public string finishMode = "Score";
        }

        [Serializable]
        public class LotteryWinner
        {
            public string winnerMessage = string.Empty;
            public string winnerRole = string.Empty;
        }

        const float GainShownSeconds = 2f;
        const int ScoreColumns = 2;

        public static void Build(Placing placing, ActivityParts.PartsFile parts)
        {
            var screen = placing.Find<GameplayScreen>().transform;
            foreach (var scores in parts.scores)
                Scoreboard(screen, placing.All<BaseActivity>().Single(a => a.name == scores.activity), scores);

            var teams = parts.pollTeams.Select(t => new PlayerRoleEnumAttribute().Persistent.IndexOf(t)).ToList();
            Result<DiagramVisualizerItem>(screen, placing.Find<DiagramPollActivity>(), "diagramResult", null);
            Result<TableVisualizerItem>(screen, placing.Find<TablePollActivity>(), "tableResult", null);
            var figureColour = placing.Find<FigureColorPollActivity>();
            Result<FigureColorVisualizerItem>(screen, figureColour, "figureColorResult", item =>
            {
                SceneBuilder.Set(item, "_groups", teams);
                SceneBuilder.Set(item, "_sprites", Placing.Get<List<Sprite>>(figureColour, "_sprites"));
                SceneBuilder.Set(item, "_colors", Placing.Get<List<Color>>(figureColour, "_colors"));
            });

            var lottery = placing.Find<LotteryActivity>();
            SceneBuilder.Set(lottery, "_defaultWinnerMessageId", parts.lottery.winnerMessage);
            SceneBuilder.Set(lottery, "_roleLotteryWinner", new PlayerRoleEnumAttribute().Persistent.IndexOf(parts.lottery.winnerRole));
        }

        // The activity's finish message, and beside its slots on the game screen, while it runs: the own score of the
        // given slot, the last gain, and the board's rows (name, and a text and a bar for each score column).
        static void Scoreboard(Transform screen, BaseActivity activity, Scores scores)
        {
            var type = activity.GetType();
            var mode = Placing.SerializedFields(type).First(f => f.Name == "_finishMessageMode").FieldType;
            SceneBuilder.Set(activity, "_finishMessage", scores.finishMessage);
            SceneBuilder.Set(activity, "_finishMessageMode", Enum.Parse(mode, scores.finishMode));

            var provider = Placing.Concrete(typeof(ActivityIdProvider)).Single(t => GameActivities.GenericArgument(t, typeof(ActivityIdProvider<>)) == type);
            var condition = Placing.Concrete(typeof(BaseActivityStateCondition)).Single(t => GameActivities.GenericArgument(t, typeof(BaseActivityStateCondition<>)) == type);
            var name = "scores" + type.Name.Replace("Activity", "");
            WhileRunning(screen, name, condition, null, parent =>
            {
                var group = Placing.Node(name, parent);
                group.gameObject.SetActive(false);
                var id = (ActivityIdProvider)group.gameObject.AddComponent(provider);
                SceneBuilder.Add<OwnScoreItem>(group, "ownScore", true, item =>
                {
                    SceneBuilder.Set(item, "_activityIdProvider", id);
                    SceneBuilder.Set(item, "_scoreIndex", scores.scoreIndex);
                });
                SceneBuilder.Add<OwnScoreDeltaItem>(group, "ownScoreDelta", true, item =>
                {
                    SceneBuilder.Set(item, "_activityIdProvider", id);
                    SceneBuilder.Set(item, "_scoreIndex", scores.scoreIndex);
                    var gain = SceneBuilder.Add<AutoDeactivateFeature>(item.transform, "scoreDelta", false, f =>
                    {
                        SceneBuilder.Set(f, "_isMine", true);
                        SceneBuilder.Set(f, "_duration", GainShownSeconds);
                    });
                    SceneBuilder.Set(item, "_gameObjectToActivate", gain.gameObject);
                    SceneBuilder.Set(item, "_textScoreDelta", SceneBuilder.Add<TextMeshProUGUI>(gain.transform, "textScoreDelta"));
                });
                SceneBuilder.Add<ScoreboardItem>(group, "scoreboard", true, item =>
                {
                    SceneBuilder.Set(item, "_activityIdProvider", id);
                    var view = Placing.Node("view", item.transform);
                    SceneBuilder.Set(item, "_gameObjectView", view.gameObject);
                    SceneBuilder.Set(item, "_transformItemsContainer", Placing.Node("rows", view));
                    SceneBuilder.Set(item, "_rowPrefab", Placing.Prefab(typeof(ScoreboardRowItem), "row", row =>
                    {
                        var columns = Enumerable.Range(1, ScoreColumns).ToList();
                        SceneBuilder.Set(row, "_textsScores", columns.Select(i => (TMP_Text)SceneBuilder.Add<TextMeshProUGUI>(row.transform, "textScore" + i)).ToArray());
                        SceneBuilder.Set(row, "_scrollbarsScores", columns.Select(i => SceneBuilder.Add<Scrollbar>(row.transform, "scrollbarScore" + i)).ToArray());
                    }));
                });
                return group.gameObject;
            });
        }

        // A poll's result panel, which waits for the poll's delay once the poll runs: its parts are in the container
        // that it shows then.
        static void Result<T>(Transform screen, BaseActivity poll, string name, Action<T> set) where T : Component
        {
            WhileRunning(screen, name, typeof(ActivityStateCondition), condition => SceneBuilder.Set(condition, "_activityId", poll.GetActivityId()), parent =>
            {
                var panel = SceneBuilder.Add(parent, name, false, set ?? (_ => { }));
                var container = Placing.Get<GameObject>(panel, "_gameObjectContainer").transform;
                foreach (var part in panel.transform.Cast<Transform>().Where(t => t != container).ToList()) part.SetParent(container, false);
                return panel.gameObject;
            });
        }

        // The part that is made under a holder on the parent, shown while the condition (on the running state) holds.
        internal static void WhileRunning(Transform parent, string name, Type condition, Action<Component> setCondition, Func<Transform, GameObject> part)
        {
            SceneBuilder.Add<ActivatorConditionsHandler>(parent, name + "Shown", true, handler =>
            {
                var added = handler.gameObject.AddComponent(condition);
                setCondition?.Invoke(added);
                ActivityParts.Activates(handler, part(handler.transform));
            });
        }

        /// <summary>
        /// The snowballs' mirror on a character: the player's own character sends the balls that it throws, another
        /// player's character shows them, with balls and hit effects of its own, hidden until they come.
        /// </summary>
        public static void SnowballsMirror(Transform character)
        {
            var ballType = typeof(SnowballPhotonObserver).GetNestedType("Snowball", BindingFlags.NonPublic);
            var own = character.GetComponentInChildren<SnowballsEntity>(true);
            var parts = own == null ? null : Placing.Get<IList>(own, "_snowballs").Cast<object>()
                .Select(b => (Placing.Get<Transform>(b, "_transform"), Placing.Get<GameObject>(b, "_gameObjectHitEffect"))).ToList();
            SceneBuilder.Add<SnowballPhotonObserver>(character, "snowballsMirror", true, observer =>
            {
                parts ??= Enumerable.Range(1, ActivityParts.Parts.snowballs).Select(i => (Hidden("snowball" + i, observer.transform).transform,
                    Hidden("hitEffect" + i, observer.transform))).ToList();
                var balls = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ballType));
                foreach (var (ball, effect) in parts)
                {
                    var mirrored = Activator.CreateInstance(ballType, true);
                    SceneBuilder.Set(mirrored, "_transform", ball);
                    SceneBuilder.Set(mirrored, "_gameObject", ball.gameObject);
                    SceneBuilder.Set(mirrored, "_gameObjectHitEffect", effect);
                    balls.Add(mirrored);
                }
                SceneBuilder.Set(observer, "_snowballs", balls);
            });
        }

        static GameObject Hidden(string name, Transform parent)
        {
            var go = Placing.Node(name, parent).gameObject;
            go.SetActive(false);
            return go;
        }
    }
}
