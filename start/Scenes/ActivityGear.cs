using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Runtime.Attributes;
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Components.Items;
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Flipchart.Components;
using SelviVio.Runtime.Activities.Modules.Skirmish.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers;
using SelviVio.Runtime.Activities.Modules.Skirmish.Components.Providers;
using SelviVio.Runtime.Activities.Modules.Skirmish.Entities;
using SelviVio.Runtime.Activities.Modules.Skirmish.Subviews;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Providers;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Entities;
using SelviVio.Runtime.Activities.Modules.TalkingGames.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Entities;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.PhotonPun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The activities' gear that the scene and its prefabs hold beside activity-parts' sections: the skirmish's fire button on
    /// its HUD, the rifle of the player's own character that fires it, the bullets with their splashes and traces in the
    /// world and the paint on every character; the flipchart popup's working zone, card zones and background picker; the
    /// URL video's screen in the world (activity-parts.json); the Who-am-I name cards in the data, and the card over each
    /// character that shows the name dealt to its player. An activity's gear waits inactive until the activity runs.
    /// </summary>
    internal static class ActivityGear
    {
        static readonly Vector2 CardSize = new Vector2(280f, 80f);

        /// <summary>
        /// The gear of the world: bullets, the URL video's screen, the name cards.
        /// </summary>
        public static void Build(Placing placing, ActivityParts.PartsFile parts)
        {
            WhileRunning<PaintballActivityStateCondition, BulletSpawner>(placing.Find<PaintballActivity>().transform, "bullets", spawner =>
            {
                Provider<PaintballActivityIdProvider>(spawner);
                SceneBuilder.Set(spawner, "_bulletPrefab", Placing.Prefab(typeof(Bullet), "bullet", Bullet));
                SceneBuilder.Set(spawner, "_splashPrefab", SceneBuilder.AddAsset(typeof(Transform), "splash").gameObject);
                SceneBuilder.Set(spawner, "_tracePrefab", SceneBuilder.AddAsset(typeof(Transform), "trace").gameObject);
            });
            UrlVideoScreen(placing.Find<UrlVideoActivity>(), parts.urlVideoScreen);
            var cards = Placing.Get<GameObject>(placing.Find<WhoAmIActivity>(), "_cardsContainer").transform;
            foreach (var name in parts.whoAmICards)
                SceneBuilder.Add<TalkingCardHolder>(cards, name, true, holder => holder._data = new TalkingCardData { _nameId = name });
        }

        /// <summary>
        /// The parts of a module's HUD prefab that it holds in its own children.
        /// </summary>
        public static void Hud(Component hud)
        {
            if (hud is PaintballHudSubview) PaintballHud(hud);
            if (hud is FlipchartEditingHudSubview) FlipchartHud(hud);
        }

        /// <summary>
        /// The gear on a character prefab of the kind: paint and the name card on every local character, the rifle on the
        /// player's own.
        /// </summary>
        public static void Character(Transform character, string kind)
        {
            if (kind == nameof(PhotonPunService.PrefabIdKind.NetworkCharacter)) return;
            WhileRunning<PaintballActivityStateCondition, PaintingPerformer>(character, "painting", painting =>
            {
                Provider<PaintballActivityIdProvider>(painting);
                SceneBuilder.Set(painting, "_textureDetail", new Texture2D(16, 16) { name = "paint" });
                SceneBuilder.Set(painting, "_texturesDetailMask", Enumerable.Range(1, 3).Select(i => new Texture2D(16, 16) { name = "paintMask" + i }).ToList());
            });
            WhileRunning<WhoAmIActivityStateCondition, TalkingCardVisualizer>(character, "talkingCard", TalkingCard);
            if (kind != nameof(PhotonPunService.PrefabIdKind.MyLocalCharacter)) return;
            WhileRunning<PaintballActivityStateCondition, BulletStriker>(character, "rifle", rifle =>
            {
                var sight = Placing.Node("rifleSight", rifle.transform);
                sight.localPosition = new Vector3(0.25f, 1.4f, 0.5f);
                SceneBuilder.Set(rifle, "_transformRifleSight", sight);
                Provider<PaintballActivityIdProvider>(rifle);
                SceneBuilder.Set(rifle.gameObject.AddComponent<StrikeAnimator>(), "_activityIdProvider", rifle.GetComponent<ActivityIdProvider>());
            });
        }

        // The note of a hit shows both names in its container; the fire button (the skirmish's item 0) shows while it runs
        // and fires on the user action too (a press, in the gamer mode that the skirmish turns on).
        static void PaintballHud(Component hud)
        {
            var container = Placing.Node("gameObjectContainer", hud.transform);
            SceneBuilder.Set(hud, "_gameObjectContainer", container.gameObject);
            foreach (var field in new[] { "_textSenderName", "_textOtherName" })
                SceneBuilder.Set(hud, field, SceneBuilder.Add<TextMeshProUGUI>(container, field.TrimStart('_')));
            WhileRunning<PaintballActivityStateCondition, InventoryItem>(hud.transform, "fireButton", item =>
            {
                Provider<PaintballActivityIdProvider>(item);
                SceneBuilder.Set(item, "_useUserAction", true);
            });
        }

        // The editing popup drops cards into its working zone, between the zones where the left and right cards start; its
        // background picker copies a template button (a picture with a "Frame" child that marks the chosen one) per background.
        static void FlipchartHud(Component hud)
        {
            var popup = new Placing().Place<FlipchartEditingPopupSubview>(hud.transform, false, "popupSubview", subview =>
            {
                foreach (var (field, x) in new[] { ("_leftZoneParent", -650f), ("_workingZoneParent", 0f), ("_rightZoneParent", 650f) })
                {
                    var zone = new GameObject(field.TrimStart('_').Replace("Parent", "")).AddComponent<RectTransform>();
                    zone.SetParent(subview.transform, false);
                    zone.sizeDelta = new Vector2(x == 0f ? 900f : 320f, 900f);
                    zone.anchoredPosition = new Vector2(x, 0f);
                    SceneBuilder.Set(subview, field, zone);
                }
                SceneBuilder.Set(subview, "_selectBackgroundPopup", SceneBuilder.Add<FlipchartEditingSelectBackgroundPopup>(subview.transform, "selectBackgroundPopup", false, picker =>
                {
                    var template = SceneBuilder.Add<Image>(Placing.Node("buttons", picker.transform), "buttonPicture", false);
                    template.gameObject.AddComponent<Button>();
                    SceneBuilder.Add<Image>(template.transform, "Frame");
                    SceneBuilder.Set(picker, "_buttonPrefab", template.transform);
                }));
            });
            SceneBuilder.Set(hud, "_popupSubview", popup);
        }

        /// <summary>
        /// A flipchart card of the given size, with its text.
        /// </summary>
        public static void CardText(Component card, string text)
        {
            ((RectTransform)card.transform).sizeDelta = CardSize;
            Text(card.transform, "text", text);
        }

        // The screen at the place that the data names, its video surface shown only while it plays a video.
        static void UrlVideoScreen(UrlVideoActivity activity, ActivityParts.Place place)
        {
            SceneBuilder.Add<UrlVideoVisualizer>(activity.transform, "screen", true, screen =>
            {
                screen.transform.position = GameScene.World.locationZones.Single(z => z.location == place.location).center + place.offset;
                SceneBuilder.Set(screen, "_activityId", Placing.Get<int>(activity, "_activityId"));
                var frame = SceneBuilder.Add<MeshRenderer>(screen.transform, "frame");
                frame.sharedMaterials = new[] { Material("screenFrame"), Material("screenBlank") };
                SceneBuilder.Set(screen, "_renderers", new Renderer[] { frame });
                SceneBuilder.Set(screen, "_materialIndex", 1);
                SceneBuilder.Set(screen, "_material", Material("video"));
                SceneBuilder.Set(screen, "_materialChromakey", Material("videoChromakey"));
                var playing = Placing.Node("playing", screen.transform).gameObject;
                playing.SetActive(false);
                ActivityParts.Activates(screen, playing);
            });
        }

        static Material Material(string name)
        {
            return new Material(Shader.Find("Standard")) { name = name };
        }

        static void Bullet(Component bullet)
        {
            SceneBuilder.Set(bullet, "_renderers", new List<Renderer> { SceneBuilder.Add<MeshRenderer>(bullet.transform, "ball") });
        }

        // The card floats over the character's head, naming the card dealt to the character's player.
        static void TalkingCard(TalkingCardVisualizer visualizer)
        {
            Provider<WhoAmIActivityIdProvider>(visualizer);
            SceneBuilder.Set(visualizer, "_userIdProvider", new UserIdProviderData { _mode = UserIdProviderData.Mode.UseProviderInParent });
            var card = Placing.Canvas(visualizer.transform);
            card.name = "card";
            card.localPosition = new Vector3(0f, 2.3f, 0f);
            card.gameObject.SetActive(false);
            SceneBuilder.Set(visualizer, "_textName", Text(card, "textName", string.Empty));
            ActivityParts.Activates(visualizer, card.gameObject);
        }

        // A text whose localizer takes its id from the text.
        static TextProLocalizer Text(Transform parent, string name, string text)
        {
            var label = SceneBuilder.Add<TextMeshProUGUI>(parent, name);
            label.text = text;
            var localizer = label.gameObject.AddComponent<TextProLocalizer>();
            AutoSetAttribute.ProcessAutoSet(localizer);
            return localizer;
        }

        static void Provider<T>(Component component) where T : ActivityIdProvider
        {
            SceneBuilder.Set(component, "_activityIdProvider", component.gameObject.AddComponent<T>());
        }

        // The part, inactive under a handler that shows it while an activity of the condition runs.
        static void WhileRunning<TCondition, T>(Transform parent, string name, System.Action<T> set) where TCondition : BaseActivityStateCondition where T : Component
        {
            ActivityResults.WhileRunning(parent, name, typeof(TCondition), null, holder => SceneBuilder.Add(holder, name, false, set).gameObject);
        }
    }
}
