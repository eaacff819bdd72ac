/*
 * Reads the activity parts from the shipped JSON once, caches them, and writes them into the game
 * scene's activity components. Build is the entry point: it runs each activity's setup in a fixed
 * order, then hands the same parsed file to ActivityResults and ActivityGear. Snowballs reads the
 * same cached file on its own. Most wiring fills private fields through SceneBuilder.Set and
 * creates nested non-public types by reflection. WhileRunningAt, CharacterIn and Activates make
 * the recurring unit: a conditions handler with a character trigger zone, whose activator shows
 * exactly one part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Models.Slots.Data;
using SelviVio.Runtime.Activities.Modules.Flipchart.Components;
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Activities.Modules.Gathering.Components;
using SelviVio.Runtime.Activities.Modules.Gathering.Entities;
using SelviVio.Runtime.Activities.Modules.Marketing.Entities;
using SelviVio.Runtime.Activities.Modules.Marketing.Model.Enumerations;
using SelviVio.Runtime.Activities.Modules.Marketing.Subviews;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Activators;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using SelviVio.Runtime.Activities.Modules.Polls.Subviews;
using SelviVio.Runtime.Activities.Modules.Questions.Components;
using SelviVio.Runtime.Activities.Modules.Questions.Entities;
using SelviVio.Runtime.Activities.Modules.Questions.Model.Data;
using SelviVio.Runtime.Activities.Modules.Questions.Subviews;
using SelviVio.Runtime.Activities.Modules.Snowballs.Entities;
using SelviVio.Runtime.Core.Components.Conditions;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Modules.Navigation.Components;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Core.Systems.Triggering.Components;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using TMPro;
using UnityEngine;
using ContestQuestionData = SelviVio.Runtime.Activities.Modules.Questions.Model.DataHolders.QuestionData;
using ContestQuestionHolder = SelviVio.Runtime.Activities.Modules.Questions.Model.DataHolders.QuestionHolder;

namespace Start.Scenes
{
    /// <summary>
    /// The parts of the activities that the game scene holds beside their modules (SelviVio.Runtime/data/activity-parts.json):
    /// the contest's questions and the object that opens it while it runs, the polls' questions and pictures and the
    /// answer containers of their popups, the groups of the theme of the day, the marketing link's trigger zone, inactive until the
    /// activity arms it, the figure-colour poll's pictures and colours and the spot where a team starts that team poll, the
    /// gathering's items and where they spawn, the flipchart's cards, stands and result boards, and the snowballs on the
    /// player's own character.
    /// </summary>
    internal static class ActivityParts
    {
        /// <summary>
        /// The root of the JSON document; each field maps to a top-level key with the same name.
        /// </summary>
        [Serializable]
        public class PartsFile
        {
            public List<ContestQuestion> contest = new List<ContestQuestion>();
            /// <summary>
            /// The table poll's questions, which go into the table poll activity's questions
            /// container.
            /// </summary>
            public List<PollQuestion> table = new List<PollQuestion>();
            public List<PollQuestion> final = new List<PollQuestion>();
            public List<PollQuestion> matrix = new List<PollQuestion>();
            public List<MatrixResult> matrixResults = new List<MatrixResult>();
            /// <summary>
            /// Result texts of the matrix poll, copied into the activity's result list as given.
            /// </summary>
            public List<string> matrixResultTexts = new List<string>();
            public PicturesPoll pictures = new PicturesPoll();
            /// <summary>
            /// Player-role names; Build turns each into its index in the persistent role list.
            /// </summary>
            public List<string> themeGroups = new List<string>();
            /// <summary>
            /// Must equal the location of exactly one world location zone, or Single in Build
            /// throws.
            /// </summary>
            public string marketingLocation = string.Empty;
            public FigureColour figureColour = new FigureColour();
            /// <summary>
            /// Like marketingLocation, it must name exactly one location zone; the team start spot
            /// sits at that zone's centre.
            /// </summary>
            public string teamPollsLocation = string.Empty;
            public List<SpawnGroup> gathering = new List<SpawnGroup>();
            public FlipchartBoard flipchart = new FlipchartBoard();
            /// <summary>
            /// Number of snowballs created on the player's character; 0 creates an empty list.
            /// </summary>
            public int snowballs = 0;
            public List<string> pollTeams = new List<string>();
            public List<ActivityResults.Scores> scores = new List<ActivityResults.Scores>();
            public ActivityResults.LotteryWinner lottery = new ActivityResults.LotteryWinner();
            public Place urlVideoScreen = new Place();
            public List<string> whoAmICards = new List<string>();
        }

        [Serializable]
        public class Place
        {
            public string location = string.Empty;
            /// <summary>
            /// Added to the location's position.
            /// </summary>
            public Vector3 offset = Vector3.zero;
        }

        [Serializable]
        public class FigureColour
        {
            public List<string> pictures = new List<string>();
            public List<Color> colours = new List<Color>();
            /// <summary>
            /// A player-role name, stored as its index in the persistent role list.
            /// </summary>
            public string captain = string.Empty;
        }

        [Serializable]
        public class SpawnGroup
        {
            /// <summary>
            /// Looked up in the persistent location list followed by the world's locations; see
            /// Gathering for how the index is formed.
            /// </summary>
            public string location = string.Empty;
            public List<GatheringThing> items = new List<GatheringThing>();
            /// <summary>
            /// These three counts are copied unchanged into the activity's spawn group.
            /// </summary>
            public int numToSpawn = 50;
            public int maxNumWhenCanReSpawn = 5;
            public int numToReSpawn = 5;
        }

        [Serializable]
        public class GatheringThing
        {
            /// <summary>
            /// The name given to the gathering item prefab built for this thing.
            /// </summary>
            public string name = string.Empty;
            /// <summary>
            /// Written to the item's _scoreToAdd.
            /// </summary>
            public int score = 1;
        }

        [Serializable]
        public class FlipchartBoard
        {
            public string question = string.Empty;
            public List<FlipchartCardData> left = new List<FlipchartCardData>();
            public List<FlipchartCardData> right = new List<FlipchartCardData>();
            public List<string> backgrounds = new List<string>();
            public List<FlipchartStand> stands = new List<FlipchartStand>();
        }

        [Serializable]
        public class FlipchartCardData
        {
            public string text = string.Empty;
            public bool correct = false;
        }

        [Serializable]
        public class FlipchartStand
        {
            /// <summary>
            /// A player-role name; it is also used in the stand's handler names ("stand" + team,
            /// "result" + team).
            /// </summary>
            public string team = string.Empty;
            public string room = string.Empty;
            public string location = string.Empty;
            /// <summary>
            /// Added to the centre of the zone named by location.
            /// </summary>
            public Vector3 offset = Vector3.zero;
        }

        [Serializable]
        public class ContestQuestion
        {
            public string question = string.Empty;
            public List<string> answers = new List<string>();
            /// <summary>
            /// Zero-based index into answers of the right answer, passed through as _rightIndex.
            /// </summary>
            public int right = 0;
            public float score = 1;
        }

        [Serializable]
        public class PollQuestion
        {
            public string question = string.Empty;
            /// <summary>
            /// Stored as names and turned into enums with Enum.Parse, which is case-sensitive and
            /// throws on an unknown name; the nameof defaults always parse.
            /// </summary>
            public string kind = nameof(AnswerKind.ToggleOne);
            public string style = nameof(QuestionStyle.VerticalLayout);
            public bool required = true;
            public List<PollAnswer> answers = new List<PollAnswer>();
        }

        [Serializable]
        public class PollAnswer
        {
            public string text = string.Empty;
            public int score = 0;
        }

        [Serializable]
        public class PicturesPoll
        {
            public string question = string.Empty;
            public List<PictureAnswer> answers = new List<PictureAnswer>();
        }

        [Serializable]
        public class PictureAnswer
        {
            public string picture = string.Empty;
            /// <summary>
            /// Copied unchanged into the picture answer's _result.
            /// </summary>
            public string result = string.Empty;
        }

        [Serializable]
        public class MatrixResult
        {
            /// <summary>
            /// Answer indices of one matrix combination; the array goes to the holder as _answers,
            /// with result as its _resultIndex.
            /// </summary>
            public int[] answers = new int[0];
            public int result = 0;
        }

        /// <summary>
        /// Lazily parsed on first access and then reused, so Build and Snowballs share one
        /// instance.
        /// </summary>
        internal static PartsFile Parts => _parts ??= JsonUtility.FromJson<PartsFile>(ShippedData.ReadText("activity-parts.json"));
        static PartsFile _parts;

        public static void Build(Placing placing, Transform root)
        {
            // One read of the cached file; every setup step below gets parts from it.
            var parts = Parts;
            Contest(placing, parts.contest);
            Polls(placing, parts);
            // Each theme group name becomes its index in the persistent role list; with
            // List.IndexOf semantics a name not in the list would give -1.
            SceneBuilder.Set(placing.Find<ThemeActivity>(), "_groups", parts.themeGroups.Select(g => new PlayerRoleEnumAttribute().Persistent.IndexOf(g)).ToList());
            // Single demands exactly one zone with that location; none or several throw
            // InvalidOperationException.
            Marketing(placing.Find<UrlActivity>(), GameScene.World.locationZones.Single(z => z.location == parts.marketingLocation));
            TeamPolls(placing, parts);
            Gathering(placing.Find<GatheringActivity>(), parts.gathering);
            Flipchart(placing.Find<FlipchartActivity>(), parts.flipchart);
            ActivityResults.Build(placing, parts);
            ActivityGear.Build(placing, parts);
        }

        // The contest's questions sit in its container; a child of the activity opens the contest while it runs, and
        // the contest popup reads the id of the running contest.
        static void Contest(Placing placing, List<ContestQuestion> questions)
        {
            // All questions share one set of prefab assets, registered once here before the loop.
            var activity = placing.Find<ContestActivity>();
            var container = Placing.Get<GameObject>(activity, "_questionsContainer").transform;
            var questionPrefab = SceneBuilder.AddAsset<ContentItem>("questionPrefab").gameObject;
            var answersPrefab = SceneBuilder.AddAsset(typeof(Transform), "answersContainerPrefab").gameObject;
            var answerPrefab = SceneBuilder.AddAsset<AnswerContentItem>("answerPrefab").gameObject;
            for (int i = 0; i < questions.Count; i++)
            {
                var question = questions[i];
                // Holders are named from 1, so the first question becomes "question1".
                SceneBuilder.Add<ContestQuestionHolder>(container, "question" + (i + 1), true, holder => holder._data = new ContestQuestionData
                {
                    _questionPrefab = questionPrefab,
                    _answersContainerPrefab = answersPrefab,
                    _answerPrefab = answerPrefab,
                    _rightIndex = question.right,
                    _score = question.score,
                    _question = new ContentData { _textId = question.question },
                    _answers = question.answers.Select(a => new ContentData { _textId = a }).ToList()
                });
            }

            // The starter is a conditions handler whose condition checks the contest's state.
            SceneBuilder.Add<ActivatorConditionsHandler>(activity.transform, "contestStarter", true, starter =>
            {
                starter.gameObject.AddComponent<ContestActivityStateCondition>();
                // The contest activator gets its own id provider on the same object, added in the
                // init callback.
                var activator = SceneBuilder.Add<ContestActivator>(starter.transform, "contestActivator", false, c =>
                    SceneBuilder.Set(c, "_activityIdProvider", c.gameObject.AddComponent<ContestActivityIdProvider>()));
                // The activator object becomes the only part this starter shows.
                Activates(starter, activator.gameObject);
            });
            // The score, the time and the finish button are in the result, which the contest hides as it opens.
            foreach (var contest in Prefabbed<ContestTopSubview>(placing))
                foreach (var part in new[] { "_textResult", "_textTime", "_buttonFinish" }) GameSceneParts.Inside(contest, part, "_gameObjectResult");
        }

        // Each questions popup lists the answers of a question in the container of the question's style; the polls
        // whose questions the scene holds find them in their containers.
        static void Polls(Placing placing, PartsFile parts)
        {
            // StyleContainer is a nested non-public type, so it is looked up and created by
            // reflection.
            var styleType = typeof(QuestionsSubview).GetNestedType("StyleContainer", BindingFlags.NonPublic);
            // One answer item prefab asset is shared by the style containers of every questions
            // subview.
            var itemPrefab = SceneBuilder.AddAsset<AnswerItem>("itemPrefab");
            var styles = (QuestionStyle[])Enum.GetValues(typeof(QuestionStyle));
            foreach (var subview in Prefabbed<QuestionsSubview>(placing))
            {
                // The array has one slot per QuestionStyle value in the order Enum.GetValues
                // returns; slot i holds the container for styles[i].
                var containers = Array.CreateInstance(styleType, styles.Length);
                for (int i = 0; i < styles.Length; i++)
                {
                    // Passing true allows a non-public constructor.
                    var container = Activator.CreateInstance(styleType, true);
                    // The container node is named after the style, for example
                    // "containerVerticalLayout".
                    SceneBuilder.Set(container, "_container", Placing.Node("container" + styles[i], subview.transform));
                    SceneBuilder.Set(container, "_itemPrefab", itemPrefab);
                    SceneBuilder.Set(container, "_questionStyle", styles[i]);
                    containers.SetValue(container, i);
                }
                SceneBuilder.Set(subview, "_styleContainers", containers);
            }

            // Table and matrix polls keep their questions under _gameObjectQuestionsContainer, the
            // final poll under _questionsContainer.
            Questions(placing.Find<TablePollActivity>(), "_gameObjectQuestionsContainer", parts.table);
            Questions(placing.Find<FinalPollActivity>(), "_questionsContainer", parts.final);
            var matrix = placing.Find<MatrixPollActivity>();
            Questions(matrix, "_gameObjectQuestionsContainer", parts.matrix);
            var results = Placing.Get<GameObject>(matrix, "_gameObjectMatrixResultsContainer").transform;
            // Matrix result holders are named "result1", "result2" and so on, in data order.
            for (int i = 0; i < parts.matrixResults.Count; i++)
            {
                var result = parts.matrixResults[i];
                SceneBuilder.Add<MatrixResultHolder>(results, "result" + (i + 1), true,
                    holder => holder._data = new MatrixResultData { _answers = result.answers, _resultIndex = result.result });
            }
            SceneBuilder.Set(matrix, "_results", parts.matrixResultTexts.ToList());
            SceneBuilder.Set(placing.Find<PicturesPollActivity>(), "_data", new PicturesPollData
            {
                _question = parts.pictures.question,
                _pictureAnswers = parts.pictures.answers.Select(a => new PicturesPollData.PictureAnswer { _sprite = Picture(a.picture), _result = a.result }).ToList()
            });
        }

        // A picture as the data names it; its art is blank.
        static Sprite Picture(string name)
        {
            // A 16 by 16 texture with a rect covering it fully and a centred pivot.
            var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static void Questions(Component activity, string containerField, List<PollQuestion> questions)
        {
            // The container is read from the named GameObject field of the activity.
            var container = Placing.Get<GameObject>(activity, containerField).transform;
            for (int i = 0; i < questions.Count; i++)
            {
                var question = questions[i];
                // Holders are named "question1" onward, in the order of the list.
                SceneBuilder.Add<QuestionHolder>(container, "question" + (i + 1), true, holder => holder._data = new QuestionData
                {
                    _questionId = question.question,
                    _answersKind = (AnswerKind)Enum.Parse(typeof(AnswerKind), question.kind),
                    _questionStyle = (QuestionStyle)Enum.Parse(typeof(QuestionStyle), question.style),
                    _isRequired = question.required,
                    _answers = question.answers.Select(a => new AnswerData { _textId = a.text, _score = a.score }).ToList()
                });
            }
        }

        // The settings panel offers the browsers in the order of their kinds. The link opens when the player's character
        // enters the zone of the location: the trigger waits inactive until the running activity arms it, so that its
        // first check comes after the activity listens, and it holds only while the character is in the zone.
        static void Marketing(UrlActivity activity, GameScene.LocationZone zone)
        {
            // The settings subview is a component on the activity's settings prefab.
            var settings = Placing.Get<GameObject>(activity, "_prefabSettings").GetComponent<UrlSettingsSubview>();
            // Enum.GetNames sorts names by value, so option index i matches the i-th BrowserKind
            // value.
            Placing.Get<TMP_Dropdown>(settings, "_dropdownBrowser").options.AddRange(
                Enum.GetNames(typeof(BrowserKind)).Select(kind => new TMP_Dropdown.OptionData(kind)));
            var trigger = Placing.Get<DispatchConditionsHandler>(activity, "_dispatchConditionsHandler").gameObject;
            trigger.SetActive(false);
            // The trigger sits at the zone's centre and its zone is tied to the trigger's own
            // transform.
            trigger.transform.position = zone.center;
            var holder = trigger.AddComponent<TriggerHolder>();
            holder._data._detectMode = TriggerDetectMode.CharacterPosition;
            holder._data._kind = TriggerKind.ManyAtOnce;
            holder._data._useZoneConstraint = true;
            holder._data._zone = new ZoneData
            {
                _transform = trigger.transform,
                _parts = new List<PartData> { new PartData { _size = new Vector3(zone.size.x, Mathf.Max(zone.size.y, 5f), zone.size.z) } }
            };
            // The condition reads the trigger through the holder set up just above.
            SceneBuilder.Set(trigger.AddComponent<TriggerCondition>(), "_holder", holder);
        }

        // The figure-colour poll offers the scene's pictures, then its colours, and its captain picks for the team. A team
        // starts the poll by meeting at its spot while the poll runs: the spot switches the poll's activator on.
        static void TeamPolls(Placing placing, PartsFile parts)
        {
            var figureColour = placing.Find<FigureColorPollActivity>();
            // Each picture name becomes a blank named sprite, in data order.
            SceneBuilder.Set(figureColour, "_sprites", parts.figureColour.pictures.Select(Picture).ToList());
            SceneBuilder.Set(figureColour, "_colors", parts.figureColour.colours.ToList());
            // The captain's role name becomes its index in the persistent role list.
            SceneBuilder.Set(figureColour, "_playerRoleCaptain", new PlayerRoleEnumAttribute().Persistent.IndexOf(parts.figureColour.captain));

            // Single throws unless exactly one zone has teamPollsLocation.
            var zone = GameScene.World.locationZones.Single(z => z.location == parts.teamPollsLocation);
            // The spot holds while the poll runs and the character is inside the full location
            // zone.
            var spot = WhileRunningAt(figureColour, "teamStart", zone.center, zone.size);
            // The team activator is the only part the spot shows.
            Activates(spot, SceneBuilder.Add<TeamFigureColorPollActivator>(spot.transform, "teamPollActivator", false).gameObject);
        }

        // Each spawn group places items of its kinds at random in its location; an item is gathered by the player's
        // character standing at it.
        static void Gathering(GatheringActivity activity, List<SpawnGroup> groups)
        {
            // SpawnGroup is a non-public nested type of GatheringActivity, created by reflection.
            var groupType = typeof(GatheringActivity).GetNestedType("SpawnGroup", BindingFlags.NonPublic);
            // Location ids count the persistent locations first and then the world's: with three
            // persistent names, the first world location gets id 3.
            var locations = new LocationEnumAttribute().Persistent.Concat(GameScene.World.locations).ToList();
            var spawnGroups = Array.CreateInstance(groupType, groups.Count);
            for (int i = 0; i < groups.Count; i++)
            {
                var group = groups[i];
                var spawnGroup = Activator.CreateInstance(groupType, true);
                // An unknown location name gives -1 from List.IndexOf.
                SceneBuilder.Set(spawnGroup, "_locationId", locations.IndexOf(group.location));
                // Each item becomes a prefab named after it, carrying its score and a 1.5 by 2 by
                // 1.5 character zone.
                SceneBuilder.Set(spawnGroup, "_prefabs", group.items.Select(item => (GatheringItem)Placing.Prefab(typeof(GatheringItem), item.name, c =>
                {
                    SceneBuilder.Set(c, "_scoreToAdd", item.score);
                    CharacterIn(c.gameObject, new Vector3(1.5f, 2f, 1.5f));
                })).ToArray());
                SceneBuilder.Set(spawnGroup, "_numToSpawn", group.numToSpawn);
                SceneBuilder.Set(spawnGroup, "_maxNumWhenCanReSpawn", group.maxNumWhenCanReSpawn);
                SceneBuilder.Set(spawnGroup, "_numToReSpawn", group.numToReSpawn);
                spawnGroups.SetValue(spawnGroup, i);
            }
            // The array is written once, after every group has been filled.
            SceneBuilder.Set(activity, "_spawnGroups", spawnGroups);
        }

        // The board's cards lie on its left and right; each team has its stand in its room, where the board opens for a
        // member of the team while the flipchart runs, and beside it the team's result, shown to whoever comes to it.
        static void Flipchart(FlipchartActivity activity, FlipchartBoard board)
        {
            SceneBuilder.Set(activity, "_question", board.question);
            // Left and right cards get separate parent objects under the activity.
            SceneBuilder.Set(activity, "_leftCards", Cards(activity.transform, "leftCards", board.left));
            SceneBuilder.Set(activity, "_rightCards", Cards(activity.transform, "rightCards", board.right));
            // Backgrounds become blank named sprites.
            SceneBuilder.Set(activity, "_spritesBackgrounds", board.backgrounds.Select(Picture).ToArray());
            foreach (var stand in board.stands)
            {
                // The stand's team name becomes its index in the persistent role list, used by
                // both the role condition and the result activator.
                int team = new PlayerRoleEnumAttribute().Persistent.IndexOf(stand.team);
                // Example: a zone centred at (10, 0, 5) with offset (0, 0, 1) puts the stand at
                // (10, 0, 6).
                var position = GameScene.World.locationZones.Single(z => z.location == stand.location).center + stand.offset;
                var editing = WhileRunningAt(activity, "stand" + stand.team, position, new Vector3(3f, 3f, 3f));
                // Role and room conditions sit on the same handler as the running and zone
                // conditions, so all must hold together.
                var role = editing.gameObject.AddComponent<PlayerRoleCondition>();
                SceneBuilder.Set(role, "_playerRoleId", team);
                var room = editing.gameObject.AddComponent<RoomCondition>();
                // The room name becomes its index in the world's room list.
                SceneBuilder.Set(room, "_roomId", GameScene.World.rooms.IndexOf(stand.room));
                // The editing activator also receives the same role and room condition components.
                Activates(editing, SceneBuilder.Add<FlipchartEditingActivator>(editing.transform, "editingActivator", false, a =>
                {
                    SceneBuilder.Set(a, "_playerRoleCondition", role);
                    SceneBuilder.Set(a, "_roomCondition", room);
                }).gameObject);

                // The result board stands 4 units along x from the stand; for the example above it
                // is at (14, 0, 6).
                var result = WhileRunningAt(activity, "result" + stand.team, position + new Vector3(4f, 0f, 0f), new Vector3(3f, 3f, 3f));
                // The results visualizer is created under a canvas on the result activator.
                Activates(result, SceneBuilder.Add<FlipchartResultActivator>(result.transform, "resultActivator", false, a =>
                {
                    SceneBuilder.Set(a, "_playerRoleId", team);
                    SceneBuilder.Set(a, "_resultsVisualizer", SceneBuilder.Add<FlipchartResultsVisualizer>(Placing.Canvas(a.transform), "resultsVisualizer", false));
                }).gameObject);
            }
        }

        static RectTransform Cards(Transform activity, string name, List<FlipchartCardData> cards)
        {
            // A new RectTransform parent for one side's cards.
            var parent = new GameObject(name).AddComponent<RectTransform>();
            // With false the parent keeps its local position, rotation and scale under the
            // activity.
            parent.SetParent(activity, false);
            foreach (var card in cards)
                SceneBuilder.Add<FlipchartCard>(parent, card.text, true, c =>
                {
                    SceneBuilder.Set(c, "_isAnswerCorrect", card.correct);
                    // ActivityGear.CardText also receives the card's text.
                    ActivityGear.CardText(c, card.text);
                });
            return parent;
        }

        // A handler at the position that holds while the activity runs and the player's character is in the zone around it.
        static ActivatorConditionsHandler WhileRunningAt(Component activity, string name, Vector3 position, Vector3 size)
        {
            // The handler is a child of the activity, moved to the given world position in the
            // init callback.
            return SceneBuilder.Add<ActivatorConditionsHandler>(activity.transform, name, true, handler =>
            {
                handler.transform.position = position;
                // The condition takes the activity's own _activityId, so it tracks the state of
                // that activity.
                SceneBuilder.Set(handler.gameObject.AddComponent<ActivityStateCondition>(), "_activityId", Placing.Get<int>(activity, "_activityId"));
                CharacterIn(handler.gameObject, size);
                // Adding the activator here means Activates later finds it and does not add a
                // second one.
                handler.gameObject.AddComponent<GameObjectsActivator>();
            });
        }

        // The object's activator (its own, or a new one) shows the part, and only it.
        internal static void Activates(Component holder, GameObject part)
        {
            // Reuses an existing activator, such as the one WhileRunningAt adds, before creating a
            // new one.
            var objects = holder.GetComponent<GameObjectsActivator>();
            if (objects == null) objects = holder.gameObject.AddComponent<GameObjectsActivator>();
            // Both lists are replaced, so any part set before is dropped and nothing is
            // deactivated.
            SceneBuilder.Set(objects, "_gameObjectsToActivate", new List<GameObject> { part });
            SceneBuilder.Set(objects, "_gameObjectsToDeactivate", new List<GameObject>());
        }

        // A condition that holds while the player's character stands in the zone of the given size around the object.
        static void CharacterIn(GameObject go, Vector3 size)
        {
            // Uses the same trigger setup as the marketing trigger, but without a minimum height.
            var holder = go.AddComponent<TriggerHolder>();
            holder._data._detectMode = TriggerDetectMode.CharacterPosition;
            holder._data._kind = TriggerKind.ManyAtOnce;
            holder._data._useZoneConstraint = true;
            // The zone has a single part of the given size and is tied to the object's own
            // transform.
            holder._data._zone = new ZoneData { _transform = go.transform, _parts = new List<PartData> { new PartData { _size = size } } };
            // The condition reads its trigger through the holder.
            SceneBuilder.Set(go.AddComponent<TriggerCondition>(), "_holder", holder);
        }

        // The player's own character carries the snowballs that the launcher charges and throws, each hidden with its hit
        // effect until taken into the hand.
        public static void Snowballs(Transform character)
        {
            // Reads the cached parts file, so it works whether or not Build has run.
            var count = Parts.snowballs;
            // Snowball is a non-public nested type, so its list type is made with MakeGenericType.
            var ballType = typeof(SnowballsEntity).GetNestedType("Snowball", BindingFlags.NonPublic);
            SceneBuilder.Add<SnowballsEntity>(character, "snowballs", true, entity =>
            {
                // The typed List of Snowball is used through the non-generic IList so items can be
                // added without naming the type.
                var balls = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ballType));
                for (int i = 0; i < count; i++)
                {
                    var ball = Activator.CreateInstance(ballType, true);
                    // Balls and hit effects are numbered from 1 and are all children of the
                    // entity.
                    var go = Placing.Node("snowball" + (i + 1), entity.transform).gameObject;
                    // Both objects start inactive.
                    go.SetActive(false);
                    var effect = Placing.Node("hitEffect" + (i + 1), entity.transform).gameObject;
                    effect.SetActive(false);
                    SceneBuilder.Set(ball, "_transform", go.transform);
                    SceneBuilder.Set(ball, "_gameObject", go);
                    SceneBuilder.Set(ball, "_gameObjectHitEffect", effect);
                    balls.Add(ball);
                }
                // With count 0 the entity gets an empty list.
                SceneBuilder.Set(entity, "_snowballs", balls);
            });
        }

        // The parts of the prefabs that the modules put into the screens' slots.
        internal static IEnumerable<T> Prefabbed<T>(Placing placing) where T : Component
        {
            // Reads the _slotsItems field from each component that has it, collects every prefab
            // in every slot, and returns all T components in those prefabs' children, inactive
            // ones included.
            return placing.All<Component>()
                .Select(c => Placing.SerializedFields(c.GetType()).FirstOrDefault(f => f.Name == "_slotsItems")?.GetValue(c) as List<SlotsData>)
                .Where(slots => slots != null)
                .SelectMany(slots => slots.SelectMany(s => s._prefabs))
                .SelectMany(prefab => prefab.GetComponentsInChildren<T>(true))
                .ToList();
        }
    }
}
