/*
 * Drives the skirmish, flipchart, video by URL and Who-am-I activities through their panels and
 * checks what the player sees. Bob creates a second user: a PeerClient publishes a ping on the
 * nearby-rooms channel, and a returned callback publishes that user's later session data. The
 * paintball hit test publishes its hits on the activity channel instead. Tests wake activities
 * with WakeUp or SendSettings, or click through the panel by hand where they need to type into it.
 */
using System;
using System.IO;
using System.Linq;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Modules.Flipchart.Components;
using SelviVio.Runtime.Activities.Modules.Flipchart.Entities;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Components.Visualizers;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Activities.ActivitiesDriver;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// The gear of single activities: the skirmish's fire button and rifle, the flipchart's board that takes the cards,
    /// the URL video's screen and the Who-am-I name cards over the characters, used while an admin runs the activity.
    /// </summary>
    public class ActivitiesTestsG : EngineTest
    {
        /// <summary>
        /// Paintball and WhoAmI are activity ids used for scores, channels and session data;
        /// OtherUser is Bob's user id.
        /// </summary>
        private const int Paintball = 11, UrlVideo = 14, WhoAmI = 17, OtherUser = 40002;
        /// <summary>
        /// Stage is a location id for NavigationModule; Business goes to EnterAsAdmin as its second
        /// argument.
        /// </summary>
        private const int Stage = 2, StartSpawn = 1, Business = 14;

        /// <summary>
        /// Opens the activity's settings, clicks each named toggle under the panel, sends, and
        /// closes the panel through its background. Only then does it wake the activity, so it runs
        /// with the settings just sent.
        /// </summary>
        private static void WakeUp(string activity, string panel, params string[] toggles)
        {
            ClickItem(activity, "buttonSettings");
            foreach (string toggle in toggles) Click(panel + "/" + toggle);
            Click(panel + "/buttonSend");
            Click(panel + "/buttonBackground");
            ClickItem(activity, "buttonWakeUp");
        }

        /// <summary>
        /// Bob, in the player's room, seen through his ping; `session` then sends his session.
        /// </summary>
        private static PeerClient Bob(out System.Action<UniversalSessionUserData> session)
        {
            Wait(5f);
            // The room id is read after the wait, so the channel matches the room the player is in
            // by then.
            string channel = ChannelsUtil.GetVolatileNearbyRoomsChannelName(UsersModel.CurrentRoomArea.RoomId);
            var bob = new PeerClient(OtherUser, channel);
            // Every sub-record carries Bob's id; the badge's first string supplies the name Bob
            // checked later, and the room area puts him in the player's room.
            bob.Publish(channel, new UserPingData
            {
                SenderUserId = OtherUser, Avatar = new AvatarUserData { UserId = OtherUser }, PlayerRoles = new PlayerRolesData { UserId = OtherUser },
                Badge = new BadgeData { UserId = OtherUser, StringArray = new[] { "Bob", "", "" }, ByteArray = new byte[3] },
                RoomArea = new RoomAreaData { UserId = OtherUser, RoomId = UsersModel.CurrentRoomArea.RoomId }, Sit = new SitData { UserId = OtherUser },
                UniversalSession = new UniversalSessionUserData { UserId = OtherUser }, VoiceChat = new CommunicationData { UserId = OtherUser },
            });
            Wait(1f);
            // Each call publishes on the same channel and waits a second for the game to apply the
            // data.
            session = data =>
            {
                bob.Publish(channel, data);
                Wait(1f);
            };
            return bob;
        }

        /// <summary>
        /// The fire button is hidden before waking. Bob's character is moved six units in front of
        /// the player; one shot then names Bob in the HUD, adds one to the paintball score, hides
        /// the ball's renderer and leaves a splash within two units of Bob.
        /// </summary>
        [Fact]
        public void Skirmish_TheFireButtonWhileItRuns_ShootsFromTheRifle_AndTheBulletHitsThePlayerInFront()
        {
            EnterAsAdmin("Default");
            // The using declaration disposes Bob's client when the test ends.
            using var bob = Bob(out _);
            Assert.False(IsShown("fireButton/buttonApply"));
            WakeUp("Paintball skirmish", "PaintballSettingsSubview");
            Transform me = CharacterModule.GetMyLocalCharacter().transform;
            Transform bobsCharacter = CharacterModule.GetOtherLocalCharacter(OtherUser).transform;
            // Placed along the player's forward direction so that the shot heads straight at him.
            bobsCharacter.position = me.position + me.forward * 6f;
            float before = ScoreboardModel.GetOwnVisualScore(Paintball);
            Assert.False(IsShown("gameObjectContainer/textOtherName"));

            Wait(2f);
            Click("fireButton/buttonApply");
            Wait(0.5f);

            Assert.Equal("Bob", Text("PaintballHudSubview(Clone)/gameObjectContainer/textOtherName"));
            Assert.Equal(before + 1, ScoreboardModel.GetOwnVisualScore(Paintball));
            Assert.False(Object.FindObjectsOfType<MeshRenderer>().Single(r => r.name == "ball").enabled);
            Assert.True(Vector3.Distance(bobsCharacter.position, Start.Program.Find("splash").transform.position) < 2f);
        }

        /// <summary>
        /// Each hit Bob publishes on the paintball channel moves the character's detail mask up one
        /// level, first paintMask1 and then paintMask2. Putting the skirmish to sleep restores the
        /// original materials.
        /// </summary>
        [Fact]
        public void Skirmish_APeersHitsOnThePlayer_PaintItsCharacterLevelByLevel_UntilTheSkirmishEnds()
        {
            EnterAsAdmin("Default");
            WakeUp("Paintball skirmish", "PaintballSettingsSubview");
            var renderers = CharacterModule.GetMyLocalCharacter().GetComponentsInChildren<SkinnedMeshRenderer>();
            // Snapshot of the shared materials before any hit, compared element by element at the
            // end.
            var own = renderers.SelectMany(r => r.sharedMaterials).ToList();
            string channel = ChannelsUtil.GetVolatileActivityChannelName(Paintball);
            using var bob = new PeerClient(OtherUser, channel);
            // Publishes one hit aimed at the current user, waits, and returns the distinct
            // detail-mask texture names across all of the character's materials.
            string[] Hit()
            {
                bob.Publish(channel, new HitPlayerVolatileData { ActivityId = Paintball, OtherId = UsersModel.CurrentUserId, SenderUserId = OtherUser, SenderName = "Bob", PositionRelativeToPlayer = Vector3.up });
                Wait(1f);
                return renderers.SelectMany(r => r.sharedMaterials).Select(m => m.GetTexture(ShadersProperties.IdDetailMask).name).Distinct().ToArray();
            }

            Assert.NotEmpty(own);
            Assert.Equal(new[] { "paintMask1" }, Hit());
            Assert.Equal(new[] { "paintMask2" }, Hit());
            ClickItem("Paintball skirmish", "buttonSleep");

            Assert.Equal(own, renderers.SelectMany(r => r.sharedMaterials));
        }

        /// <summary>
        /// With result counting on, cards dragged from both zones onto the working zone, on a
        /// chosen background, appear on the result board after finishing, with that background and
        /// one correct and one wrong count.
        /// </summary>
        [Fact]
        public void Flipchart_CardsDraggedOntoTheBoard_OnABackgroundPicked_AreShownOnTheTeamsResultBoard_AfterTheLeaderFinishes()
        {
            EnterAsAdmin("Default", Business);
            ClickItem("Flipchart", "buttonSettings");
            Type("FlipchartSettingsSubview/inputFieldLeaderRole", PlayerRoleIds.ActivitiesAdmin.ToString());
            Click("FlipchartSettingsSubview/toggleNeedToCountResults");
            Click("FlipchartSettingsSubview/buttonSend");
            Click("FlipchartSettingsSubview/buttonBackground");
            ClickItem("Flipchart", "buttonWakeUp");
            Transform activity = Object.FindObjectOfType<FlipchartActivity>().transform;
            WalkTo(activity.Find("standBusiness"));
            Wait(1.5f);

            foreach (string card in new[] { "leftZone/Test with users(Clone)", "rightZone/Launch without news(Clone)" })
                Start.Program.Run("drag popupSubview/" + card + " popupSubview/workingZone", TextWriter.Null);
            Click("popupSubview/buttonOpenSelectBackgroundPopup");
            Click("selectBackgroundPopup/buttons/buttonPicture(Clone)#2");
            // Checks the rendered scene dump for the custom background image, showing the
            // Whiteboard sprite with a white tint.
            Assert.Contains("image    popupSubview/imageCustomBackground: Whiteboard RGBA(1.000, 1.000, 1.000, 1.000)", Start.Program.Show());
            Assert.Equal("Test with users", Text("popupSubview/workingZone/Test with users(Clone)/text"));
            Click("popupSubview/buttonFinish");

            WalkTo(activity.Find("resultBusiness"));
            // Gives the result board time to pass its delay before it is read.
            Wait(5.5f);
            var board = Object.FindObjectOfType<FlipchartResultsVisualizer>().transform;
            Assert.Equal(new[] { "Test with users", "Launch without news" }, board.GetComponentsInChildren<FlipchartCard>().Select(c => c.transform.Find("text").GetComponent<TMP_Text>().text));
            Assert.Equal(("1", "1"), (Text("resultsVisualizer/textCorrectsCount"), Text("resultsVisualizer/textWrongCount")));
            Assert.Equal("Whiteboard", board.Find("backgroundImage").GetComponent<Image>().sprite.name);
        }

        /// <summary>
        /// The woken screen sits farther along z than the stage location. With no picture, it shows
        /// the frame and blank materials and keeps playing inactive.
        /// </summary>
        [Fact]
        public void UrlVideo_ItsScreenStandsOnTheStage_AndKeepsItsOwnFaceWhileTheVideoHasNoPicture()
        {
            EnterAsAdmin("UrlVideo");
            ClickItem("Video by URL", "buttonSettings");
            Type("UrlVideoSettingsSubview/inputFieldUrl", "https://example.org/talk.mp4");
            Click("UrlVideoSettingsSubview/buttonSend");
            Click("UrlVideoSettingsSubview/buttonBackground");
            ClickItem("Video by URL", "buttonWakeUp");

            var screen = Object.FindObjectsOfType<UrlVideoVisualizer>().Single();
            Assert.True(NavigationModule.GetLocationTransform(Stage).position.z < screen.transform.position.z);
            Assert.Equal(new[] { "screenFrame", "screenBlank" }, screen.GetComponentInChildren<Renderer>().sharedMaterials.Select(m => m.name));
            Assert.False(screen.transform.Find("playing").gameObject.activeSelf);
        }

        [Fact]
        public void UrlVideo_ALocalFile_PlaysOnTheScreen_AndTheHudsRefreshOpensItAgain()
        {
            // A temp file with a random name and an .mp4 extension, passed to the activity as a
            // file URI.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mp4");
            File.WriteAllBytes(file, new byte[64]);
            EnterAsAdmin("UrlVideo");
            SendSettings("Video by URL", "UrlVideoSettingsSubview", ("inputFieldUrl", new Uri(file).AbsoluteUri));
            ClickItem("Video by URL", "buttonWakeUp");

            var screen = Object.FindObjectsOfType<UrlVideoVisualizer>().Single();
            // The scene dump reports the screen playing that URI at 320x180 with the frame
            // material.
            Assert.Contains($"[video] Activities/UrlVideosModule/Video by URL/screen: playing {new Uri(file).AbsoluteUri}; shows screenFrame, video 320x180",
                Start.Program.Show());
            Assert.True(screen.transform.Find("playing").gameObject.activeSelf);
            Assert.False(IsShown("UrlVideosHudSubview(Clone)/progressHelper"));

            // Refresh shows the progress helper at once and hides it within half a second;
            // afterwards the second material's texture has the video's width of 320.
            Start.Program.Click(Start.Program.Find("UrlVideosHudSubview(Clone)/buttonRefresh"));
            Assert.True(IsShown("UrlVideosHudSubview(Clone)/progressHelper"));
            Wait(0.5f);
            Assert.False(IsShown("UrlVideosHudSubview(Clone)/progressHelper"));
            Assert.Equal(320, screen.GetComponentInChildren<Renderer>().sharedMaterials[1].mainTexture.width);
        }

        /// <summary>
        /// Bob's session is published with version 1 and carries the Who-am-I id, the in-progress
        /// round state and an int array holding 7. The card over his character then becomes active
        /// and reads Cleopatra.
        /// </summary>
        [Fact]
        public void WhoAmI_TheNameDealtToAnotherPlayerInTheRound_ShowsOverTheirCharacter()
        {
            EnterAsAdmin("Default");
            using var bob = Bob(out var session);
            WakeUp("Who am I", "WhoAmISettingsSubview");
            Transform card = CharacterModule.GetOtherLocalCharacter(OtherUser).transform.Find("talkingCardShown/talkingCard/card");
            // The card stays hidden until Bob's session says he is in a running round.
            Assert.False(card.gameObject.activeInHierarchy);

            var dealt = new UniversalSessionUserData { UserId = OtherUser, Version = 1 };
            (dealt.Data.Int, dealt.Data.Byte, dealt.Data.Short0, dealt.Data.IntArray) = (WhoAmI, (byte)RoundStates.InProgress, 1, new[] { 7 });
            session(dealt);

            Assert.True(card.gameObject.activeInHierarchy);
            Assert.Equal("Cleopatra", card.Find("textName").GetComponent<TMP_Text>().text);
        }
    }
}
