using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Models.Slots.Data;
using SelviVio.Runtime.Activities.Modules;
using SelviVio.Runtime.Activities.Subviews.Admin;
using SelviVio.Runtime.Activities.Subviews.Settings;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// The activities as the game scene holds them: each activity (named in event-world.json, its id its place in
    /// the list) under the module of its folder (the folder's own module class, or the default one), with its
    /// settings panel as a prefab; each module puts its folder's subviews into the game screen's slots and its admin
    /// tools into the admin panel's slots; the core module puts an admin list for each kind of activity there.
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
                    if (settings != null) SceneBuilder.Set(c, "_prefabSettings", Placing.Prefab(settings).gameObject);
                });
                if (!kinds.Contains(activity.ActivityKind)) kinds.Add(activity.ActivityKind);
            }

            SceneBuilder.Set(core, "_slotsItems", Slots(("AdminSubviews", kinds.Select(kind =>
                Placing.Prefab(typeof(ActivitiesAdminSubview), "Activities" + kind, c => SceneBuilder.Set(c, "_activityKind", kind))))));
        }

        static Component Module(Placing placing, Transform root, string ns)
        {
            var type = Placing.GameTypes.FirstOrDefault(t => t.Namespace == ns && IsModule(t)) ?? typeof(DefaultActivitiesModule);
            var subviews = Placing.Concrete(typeof(BaseSubview), ns + ".")
                .Where(t => !typeof(BaseSettingsSubview).IsAssignableFrom(t) && !typeof(BaseAdminSubview).IsAssignableFrom(t)).ToList();
            // A subview that another one holds is part of that one's prefab.
            var held = subviews.Where(t => subviews.Any(other => other != t && Placing.SerializedFields(other).Any(f => Holds(f.FieldType, t)))).ToList();
            var slots = Slots(
                ("GameScreenSubviews", subviews.Except(held).Select(t => Placing.Prefab(t))),
                ("AdminSubviews", Placing.Concrete(typeof(BaseAdminSubview), ns + ".").Select(t => Placing.Prefab(t))));
            return placing.Place(type, root, true, ns.Substring(ModulesNamespace.Length) + "Module", c => SceneBuilder.Set(c, "_slotsItems", slots));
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

        static Type GenericArgument(Type type, Type definition)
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
