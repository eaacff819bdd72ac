/*
 * Tests the chat service's visible channels over live connections that the engine loop drives.
 * AddChannel registers a channel and queues its removal with Later, so each test's channels are
 * taken out again at disposal. Messages go out through SendVisible or through a separate
 * PeerClient. Settle then advances the engine loop so that delivery and subscription finish before
 * the assertions read GetMessages. The tests cover special-channel tracking, non-permanent
 * channels that are subscribed only while selected, the message cap and notification counts,
 * sanction filtering, private channels and user-created channels.
 */
using System;
using System.Linq;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Data.Messages;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Utils;
using Xunit;

namespace Game.Tests.Core
{
    public class ChatTests : NetworkTest
    {
        /// <summary>
        /// Builds metadata whose shown name id is name and adds it to the service. It then returns
        /// the last visible channel with that name, so FindLast picks the newest one when names
        /// repeat. Removal is queued with Later and runs in NetworkTest's Dispose before
        /// DisconnectAll.
        /// </summary>
        private VisibleChannel AddChannel(string name, bool permanent = true)
        {
            var meta = new MetaVisibleChannel { _shownNameId = name, _isPermanent = permanent };
            PhotonChatService.AddVisibleChannel(meta);
            Later(() => PhotonChatService.RemoveVisibleChannel(meta));
            return PhotonChatService.VisibleChannels.FindLast(c => c.ShownNameId == name);
        }

        /// <summary>
        /// Casts every message to TextVisibleData, so this throws InvalidCastException if the
        /// channel holds any other kind of message. The texts come back in the order GetMessages
        /// gives them.
        /// </summary>
        private static string[] Texts(VisibleChannel channel) =>
            PhotonChatService.GetMessages(channel).Cast<TextVisibleData>().Select(m => m.Text).ToArray();

        [Fact]
        public void SpecialChannel_IsTrackedAsItIsAddedAndRemoved()
        {
            // Counts raises of OnSpecialChannelStateChanged. Adding the special channel raises it
            // once and removing it raises it once, giving 2. The ordinary lobby channel added
            // first must not raise it.
            var changes = 0;
            Action onChanged = () => changes++;
            PhotonChatService.OnSpecialChannelStateChanged += onChanged;
            Later(() => PhotonChatService.OnSpecialChannelStateChanged -= onChanged);
            var help = new MetaVisibleChannel { _shownNameId = "help", _isSpecial = true };
            AddChannel("lobby");

            PhotonChatService.AddVisibleChannel(help);
            Assert.True(PhotonChatService.HasVisibleChannel(help) && PhotonChatService.IsSpecialChannelPresent);
            Assert.Equal("help", PhotonChatService.GetSpecialChannelOrNull().ShownNameId);

            PhotonChatService.RemoveVisibleChannel(help);
            Assert.False(PhotonChatService.HasVisibleChannel(help) || PhotonChatService.IsSpecialChannelPresent);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void NonPermanentChannel_IsSubscribedOnlyWhileSelected_AndReloadsItsHistoryWithoutDoubles()
        {
            // Not permanent, so the test expects the service to subscribe to it only while it is
            // the selected channel.
            var stage = AddChannel("stage", permanent: false);
            Later(() => PhotonChatService.SelectChannel(null));
            ConnectAll();

            // Sent while the channel is not selected, so the client does not receive it live. The
            // list stays empty until selecting the channel loads it with the history.
            PhotonChatService.SendVisible(stage, new TextVisibleData { Text = "a" });
            Settle();
            Assert.Empty(Texts(stage));
            PhotonChatService.SelectChannel(stage);
            Settle();
            Assert.Equal(new[] { "a" }, Texts(stage));

            PhotonChatService.SelectChannel(null);
            Settle();
            PhotonChatService.SendVisible(stage, new TextVisibleData { Text = "b" });
            Settle();
            Assert.Equal(new[] { "a" }, Texts(stage));
            // Reselecting reloads the history as a and b. The exact pair shows that the a already
            // held is not added a second time.
            PhotonChatService.SelectChannel(stage);
            Settle();
            Assert.Equal(new[] { "a", "b" }, Texts(stage));
        }

        /// <summary>
        /// With 31 sends the cap of 30 is passed once and the oldest ten, texts 0 to 9, are
        /// dropped, leaving 21 messages that start at 10. With 3 sends nothing is dropped.
        /// </summary>
        [Theory]
        [InlineData(3, 3, "0")]
        [InlineData(31, 21, "10")]
        public void Messages_KeepAtMostThirtyByDroppingTheOldestTen_AndUnreadOnesAreNotifications(int sent, int kept, string oldest)
        {
            var news = AddChannel("news");
            ConnectAll();
            // The notification total spans all channels, so it is taken as a baseline and only
            // this test's messages are measured.
            var before = PhotonChatService.GetNumNotifications();

            for (var i = 0; i < sent; i++) PhotonChatService.SendVisible(news, new TextVisibleData { Text = i.ToString() });
            Settle();

            var messages = PhotonChatService.GetMessages(news);
            Assert.Equal((kept, oldest), (messages.Count, Texts(news)[0]));
            // Every kept message is still unread, so the total rises by exactly kept.
            Assert.Equal(before + kept, PhotonChatService.GetNumNotifications());
            // Marks all but the last kept message read, leaving one unread. HasNotification stays
            // true until that last message is read too.
            messages.Take(kept - 1).ToList().ForEach(m => m.MarkAsRead());
            Assert.Equal(1, MessagesUtil.GetNumNotifications(messages));
            Assert.True(PhotonChatService.HasNotification(news));
            messages[kept - 1].MarkAsRead();
            Assert.False(PhotonChatService.HasNotification(news));
        }

        /// <summary>
        /// A peer under Chat is hidden, while a peer under Prevention alone is shown. The current
        /// user under Chat alone is hidden from their own view, but adding Prevention shows them
        /// their own message.
        /// </summary>
        [Theory]
        [InlineData(Peer, SanctionKinds.Chat, false)]
        [InlineData(Peer, SanctionKinds.Prevention, true)]
        [InlineData(Me, SanctionKinds.Chat, false)]
        [InlineData(Me, SanctionKinds.Chat | SanctionKinds.Prevention, true)]
        public void ChatSanction_HidesTheSendersMessages_ButNotFromThemselvesUnderPrevention(int sender, SanctionKinds kinds, bool shown)
        {
            var hall = AddChannel("hall");
            ConnectAll();
            // Sanctions are set before the message arrives, so the filter applies to it on
            // receipt.
            UsersModel.ChangeSanctions(sender, new SanctionsInfo { SanctionKinds = kinds });

            // The current user sends through the service. A peer instead publishes straight on the
            // channel name with its own sender id, as another client would.
            if (sender == Me) PhotonChatService.SendVisible(hall, new TextVisibleData { Text = "x" });
            else new PeerClient(Peer, hall.ChannelName).Publish(hall.ChannelName, new TextVisibleData { SenderUserId = Peer, Text = "x" });
            Settle();

            // Checks by sender id, so shown means at least one message from that sender is kept.
            Assert.Equal(shown, PhotonChatService.GetMessages(hall).Exists(m => m.SenderUserId == sender));
        }

        [Fact]
        public void PrivateMessages_OpenAChannelWithTheSender_ThatStartPrivateChatSelectsAndRepliesGoBackThrough()
        {
            // A user id distinct from both Me and Peer, used as the private partner.
            const int other = 40077;
            var wanted = 0;
            Action<int> onWant = id => wanted = id;
            PhotonChatService.OnWantPrivate += onWant;
            Later(() => PhotonChatService.OnWantPrivate -= onWant);
            ConnectAll();
            var peer = new PeerClient(other);

            peer.SendPrivate(Me, new TextVisibleData { SenderUserId = other, Text = "hi" });
            Settle();
            // Single asserts that the incoming private message opened exactly one non-public
            // channel for that user.
            var channel = PhotonChatService.VisibleChannels.Single(c => !c.IsPublic && c.UserId == other);
            Assert.Equal(new[] { "hi" }, Texts(channel));

            // StartPrivateChat reuses the existing channel instead of making another. It selects
            // the channel and raises OnWantPrivate with the user id before returning, since no
            // Settle runs before the asserts.
            PhotonChatService.StartPrivateChat(other);
            Assert.Same(channel, PhotonChatService.SelectedChannel);
            Assert.Equal(other, wanted);
            PhotonChatService.SendVisible(channel, new TextVisibleData { Text = "hello" });
            Settle();
            // The peer handles its incoming messages only when pumped, so Received is read after
            // Pump.
            peer.Pump();

            Assert.Equal(new[] { "hi", "hello" }, Texts(channel));
            Assert.Contains(peer.Received, d => d is TextVisibleData t && t.Text == "hello" && t.SenderUserId == Me);
        }

        [Fact]
        public void UsersChannel_InvitesMakeAChannelThatStaysSubscribed_UnlessTheOwnerIsUnderChatSanction()
        {
            // The channel is created by the service rather than by AddChannel, so its removal by
            // shown name is queued before creation and runs even if a later assertion fails.
            Later(() => PhotonChatService.RemoveVisibleChannel(new MetaVisibleChannel { _shownNameId = "team" }));
            ConnectAll();
            // Under a Chat sanction, the owner's create request yields no visible channel.
            UsersModel.ChangeSanctions(Me, new SanctionsInfo { SanctionKinds = SanctionKinds.Chat });
            PhotonChatService.CreateVisibleUsersChannel("crew", Me, new[] { Me });
            Settle();
            Assert.DoesNotContain(PhotonChatService.VisibleChannels, c => c.ShownNameId == "crew");

            UsersModel.ChangeSanctions(Me, SanctionsInfo.None);
            PhotonChatService.CreateVisibleUsersChannel("team", Me, new[] { Me });
            Settle();
            // Found by the channel name that ChannelsUtil derives from the owner id and the shown
            // name.
            var team = PhotonChatService.VisibleChannels.Single(c => c.ChannelName == ChannelsUtil.GetUsersChannelName(Me, "team"));
            PhotonChatService.SendVisible(team, new TextVisibleData { Text = "go" });
            Settle();

            Assert.Equal(new[] { "go" }, Texts(team));
        }
    }
}
