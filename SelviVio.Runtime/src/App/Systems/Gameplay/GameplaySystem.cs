/*
 * A static gameplay switch: StartGameplay subscribes handlers that route avatar, role, sit, area,
 * sanction, chat, room and navigation events to CharacterModule and PlayersModel, then syncs the
 * current state at once. StopGameplay undoes each subscription, stops the cleanup coroutine and
 * destroys all characters. The start pose is shared state: SetStartPose must run before
 * StartGameplay because both local character creation and room joining read it. Each StartGameplay
 * call adds another set of subscriptions and overwrites the stored coroutine, so calls must
 * alternate with StopGameplay.
 */
using SelviVio.Runtime.App.Models.Players;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Services.PhotonPun;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.Core.Systems;
using PrinoNo.CoreLib.Runtime.Patterns;

namespace SelviVio.Runtime.App.Systems.Gameplay
{
    public class GameplaySystem : BaseMonoSystem<GameplaySystem>
    {
        /// <summary>
        /// Used both to teleport the local character when it is created and to create its network
        /// counterpart on room join.
        /// </summary>
        private static Pose _startPose;
        /// <summary>
        /// Needed so StopGameplay can stop the exact coroutine that StartGameplay started.
        /// </summary>
        private static Coroutine _coroutineDestroy;
        public static void SetStartPose(Pose pose)
        {
            _startPose = pose;
        }
        public static void StartGameplay()
        {
            AvatarsModule.OnEnterCustomizerMode += CharacterModule.UpdateCharactersLodMinMax;
            AvatarsModule.OnExitCustomizerMode += CharacterModule.UpdateCharactersLodMinMax;
            UsersModel.DataEvents.AddHandler<AvatarUserData>(AvatarHandler);
            UsersModel.DataEvents.AddHandler<PlayerRolesData>(PlayerRoleHandler);
            UsersModel.DataEvents.AddHandler<SitData>(SitHandler);
            UsersModel.DataEvents.AddHandler<RoomAreaData>(RoomAreaHandler);
            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
            PhotonChatService.DataEvents.AddHandler<UserPingData>(PlayersModel.HandleUserPing);
            PhotonChatService.DataEvents.AddHandler<ExitGameData>(PlayersModel.HandleExitGame);
            PhotonPunService.OnRoomJoined += RoomJoinedHandler;
            PhotonPunService.OnPlayerAdded += PlayersModel.HandleOtherPlayerAdded;

            NavigationModule.OnRoomChanged += HandleNavigationRoom;
            // Characters for other players follow what PlayersModel observes, not raw room
            // membership.
            PlayersModel.OnOtherObservedAdded += CharacterModule.CreateOtherCharacterIfNotExist;
            PlayersModel.OnOtherObservedRemoved += CharacterModule.DestroyOtherCharacterIfExist;

            // This is subscribed before CreateMyLocalCharacter, so the handler is already in place
            // when the creation event fires.
            CharacterModule.OnMyLocalCharacterCreated += MyLocalCharacterCreatedHandler;
            // The three calls here apply the state that already exists: observed rooms before the
            // first OnRoomChanged, and characters for players observed before the subscriptions.
            HandleNavigationRoom();
            CreateMyLocalCharacter();
            CreateOtherCharacters();
            _coroutineDestroy = Instance.StartCoroutine(RemoveObservedWithoutRoomRoutine());

        }
        public static void StopGameplay()
        {
            AvatarsModule.OnEnterCustomizerMode -= CharacterModule.UpdateCharactersLodMinMax;
            AvatarsModule.OnExitCustomizerMode -= CharacterModule.UpdateCharactersLodMinMax;
            UsersModel.DataEvents.RemoveHandler<AvatarUserData>(AvatarHandler);
            UsersModel.DataEvents.RemoveHandler<PlayerRolesData>(PlayerRoleHandler);
            UsersModel.DataEvents.RemoveHandler<SitData>(SitHandler);
            UsersModel.DataEvents.RemoveHandler<RoomAreaData>(RoomAreaHandler);
            UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
            PhotonChatService.DataEvents.RemoveHandler<UserPingData>(PlayersModel.HandleUserPing);
            PhotonChatService.DataEvents.RemoveHandler<ExitGameData>(PlayersModel.HandleExitGame);
            PhotonPunService.OnRoomJoined -= RoomJoinedHandler;
            PhotonPunService.OnPlayerAdded -= PlayersModel.HandleOtherPlayerAdded;

            NavigationModule.OnRoomChanged -= HandleNavigationRoom;
            PlayersModel.OnOtherObservedAdded -= CharacterModule.CreateOtherCharacterIfNotExist;
            PlayersModel.OnOtherObservedRemoved -= CharacterModule.DestroyOtherCharacterIfExist;

            CharacterModule.OnMyLocalCharacterCreated -= MyLocalCharacterCreatedHandler;
            // StopCoroutine needs the coroutine stored at start, so this assumes StartGameplay ran
            // first.
            Instance.StopCoroutine(_coroutineDestroy);
            NavigationModule.StopTracking();
            CharacterModule.DestroyMyLocalCharacter();
            CharacterModule.DestroyAllOtherCharacters();

        }

        private static void AvatarHandler(AvatarUserData data)
        {
            // Updates for users with no local character are dropped.
            OtherLocalCharacterEntity character = CharacterModule.GetOtherLocalCharacter(data.UserId);
            if (character != null)
            {
                character.UpdateAvatarView(data);
            }
        }
        private static void PlayerRoleHandler(PlayerRolesData data)
        {
            UpdateInterestRelatedFor(data.UserId);
        }
        private static void SitHandler(SitData data)
        {
            OtherLocalCharacterEntity character = CharacterModule.GetOtherLocalCharacter(data.UserId);
            if (character != null)
            {
                character.HandleSit(data);
            }
        }

        private static void RoomAreaHandler(RoomAreaData data)
        {
            // Interest updates come before PlayersModel handles the area change.
            UpdateInterestRelated(data.UserId);
            PlayersModel.HandleRoomArea(data);
        }

        private static void RoomJoinedHandler(int roomId, List<int> roomPlayers)
        {
            // The network character is created with the same start pose as the local one.
            CharacterModule.CreateMyNetworkCharacter(_startPose);
            PlayersModel.HandleRoomJoined(roomId, roomPlayers);
        }

        private static void HandleNavigationRoom()
        {
            PlayersModel.HandleNavigationRoom(NavigationModule.RoomsToObserve);
        }
        private static void MyLocalCharacterCreatedHandler(Transform transformMyCharacter)
        {
            // This expects GetMyLocalCharacter to already return the new character when the event
            // fires; tracking then follows its transform.
            CharacterModule.GetMyLocalCharacter().ApplyTeleport(_startPose);
            NavigationModule.StartTracking(transformMyCharacter);
        }
        private static void CreateMyLocalCharacter()
        {
            CharacterModule.CreateMyLocalCharacter(UsersModel.CurrentUserId);
        }
        private static void CreateOtherCharacters()
        {
            foreach (int userId in PlayersModel.GetOtherObservedPlayers())
            {
                CharacterModule.CreateOtherCharacterIfNotExist(userId);
            }
        }

        /// <summary>
        /// Both arguments are ignored, and any sanction change recomputes LOD limits for every
        /// character.
        /// </summary>
        private static void SanctionsChangedHandler(int _, Core.Models.Users.VO.SanctionsInfo __)
        {
            CharacterModule.UpdateCharactersLodMinMax();
        }

        private static void UpdateInterestRelated(int userId)
        {
            // When the current user changes area, every other character's interest state is
            // refreshed; for any other user, only that user's character is refreshed.
            if (userId == UsersModel.CurrentUserId)
            {
                foreach (OtherLocalCharacterEntity otherLocalCharacter in CharacterModule.GetOtherLocalCharacters())
                {
                    otherLocalCharacter.UpdateInterestRelated();
                }
            }
            else
            {
                UpdateInterestRelatedFor(userId);
            }
        }

        private static void UpdateInterestRelatedFor(int otherUserId)
        {
            // Nothing happens if that user has no local character.
            OtherLocalCharacterEntity otherCharacter = CharacterModule.GetOtherLocalCharacter(otherUserId);
            if (otherCharacter != null)
            {
                otherCharacter.UpdateInterestRelated();
            }
        }

        private static IEnumerator RemoveObservedWithoutRoomRoutine()
        {
            // Runs once per frame until StopGameplay stops it.
            while (true)
            {
                PlayersModel.RemoveObservedWithoutRoom();
                yield return null;
            }
        }
    }
}
