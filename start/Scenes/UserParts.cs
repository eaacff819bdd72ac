using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.UILib.Runtime.Components.Helpers;
using SelviVio.Runtime.App.Modules.Character.Components.Common.Features;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Actions;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Tutorial;
using SelviVio.Runtime.App.Screens.Game.Popups.Map;
using SelviVio.Runtime.App.Screens.Game.Popups.Map.Components;
using SelviVio.Runtime.App.Screens.Launching.Events;
using SelviVio.Runtime.App.Screens.Launching.SelectLanguage;
using SelviVio.Runtime.App.Subviews;
using SelviVio.Runtime.App.Systems.Gameplay.Components;
using SelviVio.Runtime.Core.Modules.Localization.Components.Helpers;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The parts of a user's own jobs that the scenes hold: in the first scene, the language choice on the language
    /// screen and the events list's two toggles in one group under their holder; in the game scene, the exit on the
    /// gameplay screen, the reactions' bar and the actions menu's gestures with their keys, the tutorial's pages, the
    /// names on the map's location buttons and the eye spot on the stage (acting there looks at the stage's screen); and
    /// the gestures on the player's own character.
    /// </summary>
    internal static class UserParts
    {
        // The reactions are the character's states from the first dance on, in order; the gestures its features.
        const int FirstReaction = (int)CharacterState.DancingA;
        static readonly string[] Gestures = { "Applause", "Wave", "Cheer" };
        static readonly KeyCode[] GestureKeys = { KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0 };
        static readonly string[] TutorialPages = { "ttrl.Move", "ttrl.Act", "ttrl.Actions", "ttrl.Keys" };

        public static void Launching(Transform screens)
        {
            var language = screens.GetComponentInChildren<SelectLanguageScreen>(true);
            SceneBuilder.Add<LocalizationDropdownHelper>(language.transform, "dropdownLanguage", true, helper =>
                SceneBuilder.Set(helper, "_dropdown", helper.gameObject.AddComponent<TMP_Dropdown>()));

            // The demos show first, as to a guest; the events toggle switches the list to the invited events.
            var events = screens.GetComponentInChildren<EventsScreen>(true);
            var holder = Placing.Get<GameObject>(events, "_toggles");
            var group = holder.AddComponent<ToggleGroup>();
            foreach (var name in new[] { "_toggleEvents", "_toggleDemo" })
            {
                var toggle = Placing.Get<Toggle>(events, name);
                toggle.transform.SetParent(holder.transform, false);
                toggle.group = group;
            }
            Placing.Get<Toggle>(events, "_toggleDemo").isOn = true;
        }

        public static void Game(Placing placing, Transform world)
        {
            placing.Place<QuitSubview>(placing.Find<GameplayScreen>().transform);
            Actions(placing.Find<ActionsHudSubview>(), placing.Find<ActionsMiddleSubview>().transform);
            Tutorial(placing.Find<TutorialPopupSubview>().transform);
            var mapItem = Placing.Get<MapItem>(placing.Find<MapPopupSubview>(), "_itemPrefab");
            SceneBuilder.Set(mapItem, "_texts", new[] { "_buttonOnMap", "_buttonOnScroll" }
                .Select(button => (BaseTextLocalizer)SceneBuilder.Add<TextProLocalizer>(Placing.Get<Button>(mapItem, button).transform, "text")).ToArray());
            Eye(placing, world);
        }

        /// <summary>
        /// The gestures of the player's own character, hidden until played; each hides itself after its time.
        /// </summary>
        public static void Features(GameObject character)
        {
            var features = Gestures.Select(name => (BaseFeature)(name == "Applause"
                ? SceneBuilder.Add<ApplauseFeature>(character.transform, name, false, f =>
                    SceneBuilder.Set(f, "_audioSources", new List<AudioSource> { f.gameObject.AddComponent<AudioSource>() }))
                : SceneBuilder.Add<AutoDeactivateFeature>(character.transform, name, false))).ToList();
            foreach (var feature in features) SceneBuilder.Set(feature, "_isMine", true);
            SceneBuilder.Set(character.GetComponent<MyLocalCharacterEntity>(), "_features", features);
        }

        // The reactions' buttons in a bar on the HUD that the reactions' toggle shows and hides, the gestures' in the
        // menu; a reaction's or a gesture's button and key at the same index.
        static void Actions(ActionsHudSubview hud, Transform menu)
        {
            var bar = Placing.Node("reactions", hud.transform);
            var helper = Placing.Get<Toggle>(hud, "_toggleReactions").gameObject.AddComponent<ToggleHelper>();
            SceneBuilder.Set(helper, "_gameObjectsToActivate", new List<GameObject> { bar.gameObject });
            SceneBuilder.Set(helper, "_gameObjectsToDeactivate", new List<GameObject>());
            var reactions = new List<Button>();
            var keys = new List<KeyCode>();
            for (var state = (CharacterState)FirstReaction; System.Enum.IsDefined(typeof(CharacterState), state); state++)
            {
                reactions.Add(SceneBuilder.Add<Button>(bar, "button" + state));
                keys.Add(KeyCode.Alpha1 + reactions.Count - 1);
            }
            SceneBuilder.Set(hud, "_buttonsAnimatedReactions", reactions.ToArray());
            SceneBuilder.Set(hud, "_keyCodesAnimatedReactions", keys.ToArray());
            SceneBuilder.Set(hud, "_buttonsFeatures", Gestures.Select(name => SceneBuilder.Add<Button>(menu, "button" + name)).ToArray());
            SceneBuilder.Set(hud, "_keyCodesFeatures", GestureKeys);
        }

        // Each page shows its text, in the order of the list.
        static void Tutorial(Transform popup)
        {
            var pages = Placing.Node("pages", popup);
            for (int i = 0; i < TutorialPages.Length; i++)
            {
                int priority = i;
                SceneBuilder.Add<TutorialPageItem>(pages, "page" + (i + 1), true, page =>
                {
                    var content = SceneBuilder.Add<TextProLocalizer>(page.transform, "text");
                    SceneBuilder.Set(content, "_id", TutorialPages[priority]);
                    SceneBuilder.Set(page, "_conditionsContainer", page.GetComponent<ConditionsContainer>());
                    SceneBuilder.Set(page, "_gameObjectContent", content.gameObject);
                    SceneBuilder.Set(page, "_priority", priority);
                });
            }
        }

        // The eye spot covers the stage (the first tracked location): acting anywhere on it turns the camera to the
        // stage's screen at its far side.
        static void Eye(Placing placing, Transform world)
        {
            var stage = GameScene.World.locationZones.First(z => z.tracked);
            placing.Place<Eye>(world, true, "StageEye", eye =>
            {
                eye.transform.position = stage.center;
                var screen = Placing.Node("screen", eye.transform);
                screen.localPosition = new Vector3(0f, 3f, -stage.size.z / 2f);
                SceneBuilder.Set(eye, "_transformCameraReference", screen);
                GameActivities.ActedAt(eye.gameObject, stage.size);
            });
        }
    }
}
