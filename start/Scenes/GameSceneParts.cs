using System.Collections.Generic;
using System.Linq;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards;
using PrinoNo.RenderingLib.Runtime.Modules.Culling;
using PrinoNo.UILib.Runtime.Components.Helpers;
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Modules.Sanctions.Subviews;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Components;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.DataHolders;
using SelviVio.Runtime.App.Modules.World.Components;
using SelviVio.Runtime.App.Modules.World.Model.DataHolders;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides;
using SelviVio.Runtime.App.Screens.Game.Chat.Subviews;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Configs;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The game scene's parts around the world: the drone that carries the main camera in drone mode, the rendering
    /// modules that the admin's debug page switches, day and night after the shared weather (a sun, a moon and two skies),
    /// the world parts, one for each room (event-world.json), with the scene's materials that the material overrides reach,
    /// and what starts the overrides. Also what the scene sets on placed parts: the chat's public channels (general, event),
    /// the emoji buttons of the message panel, each count inside its badge, a bar in each reason toggle of the sanctions panel.
    /// </summary>
    internal static class GameSceneParts
    {
        // The scene's materials, each on the world parts that the part's name is among (all when none is).
        static readonly (string material, Color colour, string[] parts)[] Materials =
        {
            ("Floor", new Color(0.6f, 0.6f, 0.6f, 1f), new string[0]),
            ("Walls", new Color(0.9f, 0.9f, 0.85f, 1f), new[] { "Lobby", "Main hall", "Expo" }),
            ("Stage", new Color(0.3f, 0.2f, 0.2f, 1f), new[] { "Main hall" }),
            ("Grass", new Color(0.3f, 0.6f, 0.2f, 1f), new[] { "Garden" })
        };

        const int EmojiCount = 8;

        /// <summary>
        /// The shader of the scene's materials, with the properties that its source declares.
        /// </summary>
        static Shader Standard => Shader.Find("Standard")
            .WithProperty("_Color", ShaderPropertyType.Color)
            .WithProperty("_MainTex", ShaderPropertyType.Texture)
            .WithProperty("_Glossiness", ShaderPropertyType.Range)
            .WithProperty("_Metallic", ShaderPropertyType.Range);

        /// <summary>
        /// The world parts' names (WorldPartEnumContainer), a part's id its place: the rooms'.
        /// </summary>
        public static List<string> WorldParts => GameScene.World.rooms;

        public static void Build(Placing placing, Transform modules, Transform places)
        {
            placing.Place<BillboardsModule>(modules);
            placing.Place<CullingModule>(modules);
            placing.Place<MaterialOverridesActivator>(modules);
            placing.Place<Drone>(places, true, "Drone", drone =>
            {
                SceneBuilder.Set(drone, "_transformDrone", drone.transform);
                SceneBuilder.Set(drone, "_transformCameraAnchor", Placing.Node("cameraAnchor", drone.transform));
            });
            placing.Place<DayNightPerformer>(places, true, "DayNight", DayNight);
            World(placing, places);
            // Finding materials takes the place of the overrides' list, which lists them again when it comes back.
            var overrides = placing.Find<MaterialOverridesSubview>();
            var find = Placing.Get<Toggle>(overrides, "_toggleFindMaterials").gameObject.AddComponent<ToggleHelper>();
            SceneBuilder.Set(find, "_gameObjectsToActivate", new List<GameObject> { placing.Find<FindMaterialsSubview>().gameObject });
            SceneBuilder.Set(find, "_gameObjectsToDeactivate", new List<GameObject> { Placing.Get<Component>(overrides, "_overridesSubview").gameObject });
            // A property's row has its four inputs.
            var property = Placing.Get<PropertyItem>(placing.Find<SelectedOverrideSubview>(), "_itemPrefab");
            var inputs = Placing.Get<TMP_InputField[]>(property, "_inputFields");
            for (int i = 0; i < inputs.Length; i++) inputs[i] = SceneBuilder.Add<TMP_InputField>(property.transform, "inputField" + i);

            ChatChannels(placing.Find<ChatConfigHolder>().GetConfig());
            Emoji(placing.Find<SendMessageSubview>());
            var notifications = placing.Find<NotificationsSubview>();
            Inside(notifications, "_textNumNotifications", "_gameObjectNotifications");
            foreach (var complaints in ActivityParts.Prefabbed<SanctionsHudSubview>(placing))
                Inside(complaints, "_textNumComplaints", "_buttonComplaints");
            // A reason toggle is drawn over a bar of its share of the complaints, on its own object: the panel reads it
            // before it shows.
            foreach (var sanctions in ActivityParts.Prefabbed<UserSanctionsSubview>(placing))
                Placing.Get<Toggle>(sanctions, "_reasonPrefab").gameObject.AddComponent<Scrollbar>();
        }

        // A view's part shows inside its holder (a count inside its badge), hidden with it.
        internal static void Inside(Component view, string part, string holder)
        {
            var holderObject = Placing.Get<Object>(view, holder);
            var holderTransform = holderObject is Component c ? c.transform : ((GameObject)holderObject).transform;
            Placing.Get<Component>(view, part).transform.SetParent(holderTransform, false);
        }

        static void DayNight(DayNightPerformer performer)
        {
            foreach (var light in new[] { "_lightDay", "_lightNight" })
                SceneBuilder.Set(performer, light, SceneBuilder.Add<Light>(performer.transform, light.TrimStart('_'), true, l => l.type = LightType.Directional));
            SceneBuilder.Set(performer, "_materialSkyDay", Sky("SkyDay", new Color(0.45f, 0.65f, 0.95f, 1f)));
            SceneBuilder.Set(performer, "_materialSkyNight", Sky("SkyNight", new Color(0.02f, 0.03f, 0.1f, 1f)));
        }

        static Material Sky(string name, Color tint)
        {
            var sky = new Material(Shader.Find("Skybox/Procedural")) { name = name };
            sky.SetColor(Shader.PropertyToID("_SkyTint"), tint);
            return sky;
        }

        // Each room's world part holds a renderer for each of its materials; one group shows them all. The scene's
        // materials are listed by their names for the overrides.
        static void World(Placing placing, Transform places)
        {
            var materials = Materials.ToDictionary(m => m.material, m => new Material(Standard) { name = m.material, color = m.colour });
            placing.Place<SceneMaterialsHolder>(places, true, "SceneMaterials", holder => holder._data._sceneMaterials.AddRange(
                materials.Select(m => new SceneMaterialsData.SceneMaterial { _id = m.Key, _material = m.Value })));
            var parts = Placing.Node("WorldParts", places);
            for (int id = 1; id < WorldParts.Count; id++)
            {
                string name = WorldParts[id];
                int partId = id;
                placing.Place<WorldPartHolder>(parts, true, name, holder =>
                {
                    holder._data._worldPartId = partId;
                    foreach (var (material, _, _) in Materials.Where(m => m.parts.Length == 0 || m.parts.Contains(name)))
                    {
                        var renderer = SceneBuilder.Add<MeshRenderer>(holder.transform, material.ToLowerInvariant());
                        renderer.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = material.ToLowerInvariant() };
                        renderer.sharedMaterial = materials[material];
                    }
                });
            }
            placing.Place<WorldPartsGroupHolder>(parts, true, "AllParts", group => group._data._worldParts.AddRange(Enumerable.Range(1, WorldParts.Count - 1)));
        }

        // The event's public channels, kept subscribed.
        static void ChatChannels(ChatConfig config)
        {
            foreach (var id in new[] { "cht.General", "cht.Event" })
                config._metaVisibleChannels.Add(new MetaVisibleChannel { _shownNameId = id });
        }

        // One button for each emoji of the chat's sprite asset, in its panel.
        static void Emoji(SendMessageSubview panel)
        {
            var emojiPanel = Placing.Get<GameObject>(panel, "_gameObjectEmojiPanel").transform;
            SceneBuilder.Set(panel, "_buttonsEmoji", Enumerable.Range(0, EmojiCount).Select(i => SceneBuilder.Add<Button>(emojiPanel, "emoji" + i)).ToList());
        }
    }
}
