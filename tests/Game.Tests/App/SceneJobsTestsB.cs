/*
 * Each test reaches the scene through EnterGame or EnterAvatars, or through OpenAdminTool, which
 * enters as a super admin and opens one admin panel. Steps are clicks, typing, key presses and
 * dropdown picks by object path, and Wait covers server round trips. Checks read Unity objects
 * directly: the main camera, render settings, lights, renderers, texts and the current user's
 * model.
 */
using System.Linq;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards;
using PrinoNo.RenderingLib.Runtime.Modules.Culling;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using Start;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    /// <summary>
    /// The jobs that need the game scene's parts around the world: the drone, the debug views, the weather, the material
    /// overrides, the avatar's turn, the selfie camera, the chat's public channels and emoji, the sanctions panel.
    /// </summary>
    public class SceneJobsTestsB : EngineTest
    {
        /// <summary>
        /// Fetched on each use, so every read gives the main camera's position at that moment,
        /// including while the drone carries it.
        /// </summary>
        private static Transform MainCamera => CamerasModule.GetMainCamera().transform;

        /// <summary>
        /// Enters with only the SuperAdmin role, opens the admin panel with O, then clicks the
        /// activate button named after the tool; for example "WeatherSubview" clicks
        /// containerActivateButtons/buttonWeatherSubview.
        /// </summary>
        private static void OpenAdminTool(string tool)
        {
            EnterGame(Roles(PlayerRoleIds.SuperAdmin));
            Press(KeyCode.O);
            Click("containerActivateButtons/button" + tool);
        }

        /// <summary>
        /// Running FramesPerAction frames after the pick lets the dropdown's handlers update the UI
        /// before the next step looks for it.
        /// </summary>
        private static void Select(string path, int index)
        {
            Program.Select(Program.Find(path), index);
            EngineLoop.Frames(FramesPerAction);
        }

        [Fact]
        public void Drone_InDroneMode_CarriesTheCamera_AndItsKeysFlyIt()
        {
            // Entered with SanctionsAdmin; WorldJobsTests shows that Tab switches to the drone for
            // this role but not for SuperAdmin.
            EnterGame(Roles(PlayerRoleIds.SanctionsAdmin));
            float feet = CharacterModule.GetMyLocalCharacter().transform.position.y;
            Press(KeyCode.Tab);
            Vector3 start = MainCamera.position;
            Assert.True(start.y > feet + 2f);

            Program.HoldKeys(1f, KeyCode.U);
            Vector3 forward = MainCamera.position - start;
            Assert.InRange(new Vector2(forward.x, forward.z).magnitude, 3.5f, 4.5f);
            Program.HoldKeys(0.5f, KeyCode.I);
            Assert.InRange(MainCamera.position.y - start.y, 1.5f, 2.5f);

            Press(KeyCode.Tab);
            // A second Tab hands the camera back to the character, which puts it below where the
            // drone started.
            Assert.True(MainCamera.position.y < start.y);
        }

        [Fact]
        public void DebugViews_TheDebugPage_ShowsTheFrameRateAndTheLog_AndSwitchesTheRenderingModules()
        {
            OpenAdminTool("CommonAdminSubview");
            Click("DebugCommonSubview/toggleFps");
            // The 1.5 second wait gives the frame-rate view time to fill its numbers, and the log
            // line is written afterwards, so it is the newest entry checked below.
            Wait(1.5f);
            Debug.Log("hello");

            // The frame-rate text must be three whole numbers joined by slashes.
            Assert.Matches(@"^fps: \d+/\d+/\d+$", Text("DebugViews/Fps/textFps"));
            // The last text under the log view holds the newest entry, which must end with the
            // logged message after its prefix.
            Assert.EndsWith(": hello", Object.FindObjectOfType<LogHelper>().GetComponentsInChildren<TMP_Text>().Last().text);

            Click("DebugCommonSubview/toggleCullingModule");
            Click("DebugCommonSubview/toggleBillboardsModule");
            Assert.True(Object.FindObjectOfType<CullingModule>().enabled && Object.FindObjectOfType<BillboardsModule>().enabled);
            Click("DebugCommonSubview/toggleFps");
            Assert.False(IsShown("DebugViews/Fps"));
        }

        [Fact]
        public void Weather_TheAdminsHour_TurnsDayToNight()
        {
            OpenAdminTool("WeatherSubview");
            Assert.Equal("lightDay", RenderSettings.sun.name);
            // Speed 0 and start hour 22 are sent; a second later the night light must be the
            // scene's sun instead of the day light.
            Type("inputFieldSpeed", "0");
            Type("inputFieldStartHour", "22");
            Click("WeatherSubview/buttonSend");
            Wait(1);

            Assert.Equal("lightNight", RenderSettings.sun.name);
            Assert.True(RenderSettings.sun.isActiveAndEnabled);
            // FindObjectsOfType skips inactive objects, so this checks that no active light named
            // lightDay is left.
            Assert.False(Object.FindObjectsOfType<Light>().Any(l => l.name == "lightDay"));
        }

        [Fact]
        public void MaterialOverride_PickedOnAWorldPart_AndSentActive_RecoloursTheWorld()
        {
            OpenAdminTool("MaterialOverridesSubview");
            Click("FindMaterialsSubview/buttonPick");
            // World part 2 must list the meshes floor, walls and stage; index 1 picks walls, which
            // is the renderer checked at the end.
            Select("pickMaterialsSubview/dropdownWorldPart", 2);
            Assert.Equal(new[] { "floor", "walls", "stage" }, Program.Find("dropdownInputMesh/dropdown").GetComponent<TMP_Dropdown>().options.Select(o => o.text));
            Select("dropdownInputMesh/dropdown", 1);
            Click("pickMaterialsSubview/buttonAdd");
            Click("FindMaterialsSubview/container/itemPrefab/toggle");
            Click("MaterialOverridesSubview/toggleFindMaterials");

            Click("overridesSubview/container/itemPrefab/buttonSelect");
            // The override gets one entry of the first type, with both of its fields set to 0; the
            // background click closes the selected-override view before the override is made
            // active and sent.
            Select("selectedOverrideSubview/dropdownType", 0);
            Click("selectedOverrideSubview/buttonAdd");
            Type("selectedOverrideSubview/container/itemPrefab/inputField1", "0");
            Type("selectedOverrideSubview/container/itemPrefab/inputField2", "0");
            Click("selectedOverrideSubview/buttonBackground");
            Click("overridesSubview/toggleIsActive");
            Click("overridesSubview/buttonSend");
            Wait(1);

            // The parent check keeps only the walls renderer under Lobby.
            Renderer walls = Object.FindObjectsOfType<Renderer>().First(r => r.name == "walls" && r.transform.parent.name == "Lobby");
            // Casting to Color32 compares whole byte channels, so float rounding in the material
            // colour cannot fail the check.
            Assert.Equal(new Color32(230, 0, 0, 255), (Color32)walls.sharedMaterial.color);
        }

        [Fact]
        public void MaterialOverrides_TheScenesMaterials_AreListedByName_AndTheFilterKeepsTheMatches()
        {
            OpenAdminTool("MaterialOverridesSubview");
            // Mode 2 lists the scene's materials; Names reads every text whose parent name starts
            // with itemPrefab, in the order FindObjectsOfType returns them.
            Select("FindMaterialsSubview/dropdownMode", 2);
            string[] Names() => Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.transform.parent.name.StartsWith("itemPrefab")).Select(t => t.text).ToArray();
            Assert.Equal(new[] { "Floor", "Walls", "Stage", "Grass" }, Names());

            Type("FindMaterialsSubview/inputFilter", "Wa");
            Assert.Equal(new[] { "Walls" }, Names());
        }

        [Fact]
        public void Avatar_TheRotationSlider_TurnsTheAvatarByItsDegrees()
        {
            EnterAvatars();
            Click("selectModeSubview/buttonWardrobeMode");
            // Typing -90 into the slider must leave the avatar at a local yaw of 90 degrees,
            // checked to three decimal places.
            Type("wardrobeAvatarSubview/rotationSlider", "-90");

            Assert.Equal(90f, Object.FindObjectOfType<AvatarVisualizer>().transform.localEulerAngles.y, 3);
        }

        [Fact]
        public void Selfie_TheSelfieCamera_RendersOnlyWhileASelfieIsTaken()
        {
            EnterGame();
            Camera camera = CamerasModule.GetMainCamera();
            // Outside a selfie, the main camera has no target texture and the spin mode is not
            // Hand.
            Assert.Null(camera.targetTexture);
            Assert.NotEqual(SpinMode.Hand, InputModule.SpinMode);

            Click("ActionsHudSubview/buttonPhoto");
            // The photo button gives the main camera a target texture and switches spin to Hand;
            // ten frames after recording, the result view must exist.
            Assert.NotNull(camera.targetTexture);
            Assert.Equal(SpinMode.Hand, InputModule.SpinMode);
            Click("selfieMiddleSubview/buttonRecord");
            EngineLoop.Frames(10);
            Assert.NotNull(Object.FindObjectOfType<PhotoResultSubview>());

            Click("PhotoResultSubview/buttonCancel");
            Click("selfieMiddleSubview/buttonBackground");
            // Cancelling the result and closing the selfie view put both the target texture and
            // the spin mode back.
            Assert.Null(camera.targetTexture);
            Assert.NotEqual(SpinMode.Hand, InputModule.SpinMode);
        }

        [Fact]
        public void Chat_TheGeneralChannel_TakesAPostAndAnEmoji()
        {
            EnterGame();
            var dropdown = Program.Find("channelsSubview/dropdown").GetComponent<TMP_Dropdown>();
            // The first two options are commands rather than channels, so the public channels
            // start at index 2, which is General.
            Assert.Equal(new[] { "General", "Event" }, dropdown.options.Skip(2).Select(o => o.text));
            Select("channelsSubview/dropdown", 2);
            Click("messagesSubview/buttonSendMessage");
            Type("sendMessageSubview/inputMessage", "Hello everyone");
            Click("sendMessageSubview/buttonSend");
            Click("sendMessageSubview/buttonEmoji");
            Click("sendMessageSubview/gameObjectEmojiPanel/emoji3");
            Wait(1);

            // Messages are ordered by sibling index, so the text post must come before the emoji,
            // which shows as a sprite tag inside a size tag.
            Assert.Equal(new[] { "Hello everyone", "<size=+10><sprite=3></size>" },
                Object.FindObjectsOfType<TMP_Text>().Where(t => t.name == "textMessage").OrderBy(t => t.transform.GetSiblingIndex()).Select(t => t.text));
            Assert.False(IsShown("sendMessageSubview/gameObjectEmojiPanel"));
        }

        /// <summary>
        /// Used as the activity id in both the settings document path and the running-activities
        /// entry, so the two refer to the same activity.
        /// </summary>
        private const int SanctionsId = 19;

        [Fact]
        public void Sanctions_TheAdminPutsARestrictionOnAUser_AndLiftsIt()
        {
            // The callback writes the sanctions activity's settings and lists that activity in
            // NonSleepingActivities; each Wait blocks until its write completes.
            EnterGame(Roles(PlayerRoleIds.SanctionsAdmin), () =>
            {
                var settings = new SanctionsSettings { ActivityId = SanctionsId, DataId = DataIds.ActivitySettings };
                Server.Document($"eventsRelated/{EventId}/activities/{SanctionsId}/data/{DataIds.ActivitySettings}").SetAsync(settings).Wait();
                var running = new ActivitiesData();
                running.NonSleepingActivities.Add(new ActivityData { ActivityId = SanctionsId });
                Server.Document($"eventsRelated/{EventId}/shared/{DataIds.Activities}").SetAsync(running).Wait();
            });
            Press(KeyCode.O);
            Click("buttonSanctionsAdminSubview");
            // The find-player tests show that "ann" finds the current player, so here the admin
            // sanctions their own account; the Wait lets the search come back.
            Type("SanctionsAdminSubview(Clone)/searchSubview/inputFieldSearch", "ann");
            Wait(2);
            Click("SanctionsAdminSubview(Clone)/itemsContainer/itemPrefab/button");
            // The kind at #3 is ticked, and the check below expects a Chat sanction on the current
            // user; reopening the same user and cancelling must lift it.
            Click("userSanctionsSubview/containerSanctionKinds/sanctionKindPrefab#3");
            Click("userSanctionsSubview/buttonApplySanctions");
            Wait(1);
            Assert.True(UsersModel.IsUnderSanctions(UsersModel.CurrentUserId, SanctionKinds.Chat));

            Click("SanctionsAdminSubview(Clone)/itemsContainer/itemPrefab/button");
            Click("userSanctionsSubview/buttonCancelSanctions");
            Wait(1);
            Assert.False(UsersModel.IsUnderSanctions(UsersModel.CurrentUserId, SanctionKinds.Chat));
        }
    }
}
