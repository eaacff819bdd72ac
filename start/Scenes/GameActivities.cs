using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Runtime.Attributes;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Models.Slots.Data;
using SelviVio.Runtime.Activities.Modules;
using SelviVio.Runtime.Activities.Modules.Bots.Components;
using SelviVio.Runtime.Activities.Modules.Bots.Entities;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Providers;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Subviews;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Subviews.WhoAmI;
using SelviVio.Runtime.Activities.Services.Rounds.Components.Visualizers;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Activities.Services.Rounds.Subviews;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.Activities.Subviews.Settings;
using SelviVio.Runtime.Activities.Subviews.Voting;
using SelviVio.Runtime.App.Modules.Character.Components.Common.Features;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.App.Systems.Gameplay.Components;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Triggering.Components;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The activities as the game scene holds them: each activity (named in event-world.json, its id its place in
    /// the list) under the module of its folder (the folder's own module class, or the default one), with its
    /// settings panel as a prefab; each module puts its folder's subviews into the game screen's slots and its admin
    /// tools into the admin panel's slots; the core module puts an admin list for each kind of activity there. The bots
    /// activity has its bodies, seats and zones in the world; the talking games' panel holds the voting of their rounds.
    /// </summary>
    internal static class GameActivities
    {
        const string ModulesNamespace = "SelviVio.Runtime.Activities.Modules.";

        [Serializable]
        public class Entry
        {
            public string name = string.Empty;
            public string type = string.Empty;
        }

        public static void Build(Placing placing, Transform root, List<Entry> entries)
        {
            var core = placing.Place<CoreActivitiesModule>(root);
            var modules = new Dictionary<string, Component>();
            var kinds = new List<ActivityKind>();

            for (int id = 0; id < entries.Count; id++)
            {
                int activityId = id;
                var type = Placing.GameTypes.Single(t => t.Name == entries[id].type && typeof(BaseActivity).IsAssignableFrom(t));
                string ns = ModulesNamespace + type.Namespace.Substring(ModulesNamespace.Length).Split('.')[0];
                if (!modules.TryGetValue(ns, out var module)) modules[ns] = module = Module(placing, root, ns);

                var activity = (BaseActivity)placing.Place(type, module.transform, true, entries[id].name, c =>
                {
                    SceneBuilder.Set(c, "_activityId", activityId);
                    var settings = SettingsSubview(type);
                    if (settings != null) SceneBuilder.Set(c, "_prefabSettings", Placing.Prefab(settings, null, Rows).gameObject);
                    if (c is BotsActivity) Bots(placing, c);
                });
                if (!kinds.Contains(activity.ActivityKind)) kinds.Add(activity.ActivityKind);
            }

            SceneBuilder.Set(core, "_slotsItems", Slots(("AdminSubviews", kinds.Select(kind =>
                Placing.Prefab(typeof(ActivitiesAdminSubview), "Activities" + kind, c => SceneBuilder.Set(c, "_activityKind", kind))))));
            ActivityParts.Build(placing, root);
            PresentationScreen.Build(placing);
        }

        static Component Module(Placing placing, Transform root, string ns)
        {
            var type = Placing.GameTypes.FirstOrDefault(t => t.Namespace == ns && IsModule(t)) ?? typeof(DefaultActivitiesModule);
            var subviews = Placing.Concrete(typeof(BaseSubview), ns + ".")
                .Where(t => !typeof(BaseSettingsSubview).IsAssignableFrom(t) && !typeof(BaseAdminSubview).IsAssignableFrom(t)).ToList();
            // A subview that another one holds is part of that one's prefab.
            var held = subviews.Where(t => subviews.Any(other => other != t && Placing.SerializedFields(other).Any(f => Holds(f.FieldType, t)))).ToList();
            var slots = Slots(
                ("GameScreenSubviews", subviews.Except(held).Select(t => Placing.Prefab(t, null, c =>
                {
                    Voting(c);
                    ActivityGear.Hud(c);
                }))),
                ("AdminSubviews", Placing.Concrete(typeof(BaseAdminSubview), ns + ".").Select(t => Placing.Prefab(t))));
            return placing.Place(type, root, true, ns.Substring(ModulesNamespace.Length) + "Module", c => SceneBuilder.Set(c, "_slotsItems", slots));
        }

        // A panel's fixed rows of inputs (an array of the length that the panel reads) hold a blank input each; a control whose
        // name only mentions a prefab (the input of a prefab's index) is one of the panel's children, not a prefab.
        static void Rows(Component panel)
        {
            foreach (var field in Placing.SerializedFields(panel.GetType()))
                if (field.GetValue(panel) is Array rows && typeof(Component).IsAssignableFrom(field.FieldType.GetElementType()))
                {
                    for (int i = 0; i < rows.Length; i++)
                        if (rows.GetValue(i) == null) rows.SetValue(SceneBuilder.Add(field.FieldType.GetElementType(), panel.transform, field.Name.TrimStart('_')), i);
                }
                else if (typeof(Selectable).IsAssignableFrom(field.FieldType) && field.GetValue(panel) == null && IsNamedAfterPrefab(field.Name))
                    field.SetValue(panel, SceneBuilder.Add(field.FieldType, panel.transform, field.Name.TrimStart('_')));
        }

        static bool IsNamedAfterPrefab(string name)
        {
            return name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && !name.EndsWith("Prefab", StringComparison.Ordinal);
        }

        // The bots' bodies (each with gestures that switch themselves off), the seats facing the first tracked location (the
        // stage) that a user takes by acting at them, and the other tracked locations as the zones where bots stand.
        static void Bots(Placing placing, Component activity)
        {
            SceneBuilder.Set(activity, "_prefabsBots", new[] { "BotA", "BotB" }.Select(name => (Bot)Placing.Prefab(typeof(Bot), name, Gestures)).ToArray());
            var places = GameScene.World.locationZones.Where(z => z.tracked).ToList();
            var stage = places[0];
            var seatsParent = Placing.Node("Seats", activity.transform);
            var seats = new List<Seat>();
            for (int row = 0; row < 2; row++)
                for (int i = 0; i < 5; i++)
                {
                    var position = stage.center + new Vector3(4f * i - 8f, 0f, stage.size.z / 2f + 3f + 2f * row);
                    seats.Add(placing.Place<Seat>(seatsParent, true, "Seat", seat => Seat(seat, position)));
                }
            SceneBuilder.Set(activity, "_seatsAll", seats);
            SceneBuilder.Set(activity, "_seatsParent", seatsParent);

            var zones = Placing.Node("Zones", activity.transform);
            SceneBuilder.Set(activity, "_zones", places.Skip(1).Select(place =>
            {
                var zone = Placing.Node(place.location, zones);
                zone.position = place.center;
                return new ZoneData { _transform = zone, _parts = new List<PartData> { new PartData { _size = place.size } } };
            }).ToList());
        }

        static void Gestures(Component bot)
        {
            var features = Placing.Get<List<GameObject>>(bot, "_gameObjectsFeatures");
            foreach (var name in new[] { "Clap", "Wave", "Cheer" })
                features.Add(SceneBuilder.Add<AutoDeactivateFeature>(bot.transform, name, false, f => SceneBuilder.Set(f, "_isMine", true)).gameObject);
        }

        static void Seat(Seat seat, Vector3 position)
        {
            seat.transform.SetPositionAndRotation(position, Quaternion.Euler(0f, 180f, 0f));
            ActedAt(seat.gameObject, new Vector3(1.5f, 2f, 1.5f));
        }

        // The user's action sets off the object's trigger while the player's character stands in the zone of the given size
        // around the object.
        internal static void ActedAt(GameObject go, Vector3 size)
        {
            if (go.GetComponent<TriggerHolder>() == null) go.AddComponent<TriggerHolder>();
            AutoSetAttribute.ProcessAutoSet(go.AddComponent<TriggerUserActionCondition>());
            var trigger = go.GetComponent<TriggerHolder>()._data;
            trigger._kind = TriggerKind.UserAction;
            trigger._detectMode = TriggerDetectMode.CharacterPosition;
            trigger._useZoneConstraint = true;
            trigger._zone = new ZoneData { _transform = go.transform, _parts = new List<PartData> { new PartData { _size = size } } };
        }

        // The guessing game's panel waits hidden until the game starts; it holds the voting of the game's rounds: signing up,
        // the votes for the next turn and for the winner with their counts, and whose turn it is.
        static void Voting(Component hud)
        {
            if (!(hud is TalkingGamesHudSubview)) return;
            var placing = new Placing();
            var game = placing.Place<WhoAmISubview>(hud.transform, false, "whoAmISubview", panel =>
                placing.Place<VotingSubview>(panel.transform, true, "votingSubview", voting =>
                {
                    var provider = voting.gameObject.AddComponent<WhoAmIActivityIdProvider>();
                    placing.Place<RoundsSubview>(voting.transform, true, "roundsSubview", rounds => SceneBuilder.Set(rounds, "_activityIdProvider", provider));
                    foreach (var (name, vote) in new[] { ("numVotesNext", RoundStates.VoteNextTurn), ("numVotesWinner", RoundStates.VoteWinnerAccept) })
                        SceneBuilder.Add<NumVotesVisualizer>(voting.transform, name, true, n =>
                        {
                            SceneBuilder.Set(n, "_activityIdProvider", provider);
                            SceneBuilder.Set(n, "_voteState", vote);
                        });
                    SceneBuilder.Add<WhoseTurnVisualizer>(voting.transform, "whoseTurn", true, n => SceneBuilder.Set(n, "_activityIdProvider", provider));
                }));
            SceneBuilder.Set(hud, "_whoAmISubview", game);
        }

        static bool IsModule(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(BaseActivitiesModule<>)) return true;
            return false;
        }

        static bool Holds(Type fieldType, Type part)
        {
            var element = fieldType.IsArray ? fieldType.GetElementType()
                : fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) ? fieldType.GetGenericArguments()[0] : fieldType;
            return element.IsAssignableFrom(part);
        }

        // The settings panel of an activity is the one for the same settings type.
        static Type SettingsSubview(Type activity)
        {
            var settings = GenericArgument(activity, typeof(ActivityWithSettings<>));
            return settings == null ? null : Placing.Concrete(typeof(BaseSettingsSubview)).FirstOrDefault(t => GenericArgument(t, typeof(BaseSettingsSubview<>)) == settings);
        }

        internal static Type GenericArgument(Type type, Type definition)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == definition) return t.GetGenericArguments()[0];
            return null;
        }

        static List<SlotsData> Slots(params (string slots, IEnumerable<Component> prefabs)[] items)
        {
            return items.Select(i => new SlotsData { _slotsId = GameScene.SlotsId(i.slots), _prefabs = i.prefabs.Select(p => p.gameObject).ToList() })
                .Where(s => s._prefabs.Count > 0).ToList();
        }
    }
}
