/*
 * Builds the game scene from the shipped world file, which is parsed once into WorldFile and
 * cached. Build has a Placing fill inactive roots in a fixed order: the enum name containers, the
 * modules, the world holders for rooms, locations and special objects, then the game app with its
 * screens, popups, admin tools and slots, then the activities and the remaining parts. Activate
 * runs last. Holders store ids as indexes into the same name lists that the enum containers
 * receive. CharacterPrefab separately builds the network character prefabs, each as a detached
 * prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Models.Slots.EnumAttributes;
using SelviVio.Runtime.Activities.Modules.Communication.Model.Configs;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Modules.Character.Components.My;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.App.Modules.World;
using SelviVio.Runtime.App.Modules.World.Model.DataHolders;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;
using SelviVio.Runtime.App.Screens.Game;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews.PlayerRoles;
using SelviVio.Runtime.App.Screens.Game.Chat.Components;
using SelviVio.Runtime.App.Screens.Game.Chat.Subviews;
using SelviVio.Runtime.App.Screens.Game.Gameplay;
using SelviVio.Runtime.App.Screens.Game.Popups;
using SelviVio.Runtime.App.Services.DuplicateUsers;
using SelviVio.Runtime.App.Systems.Gameplay;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.Configs;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Core.Services.PhotonChat.Model.Configs;
using SelviVio.Runtime.Core.Services.PhotonPun;
using SelviVio.Runtime.Core.Systems.Triggering;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The event's world: the game app with its screens (connecting, gameplay with its HUD, chat, admin with its
    /// tools) and popups, the modules and systems of the game, the enum names, the map camera, the rooms and locations
    /// and the special objects (SelviVio.Runtime/data/event-world.json) and the activities with their modules.
    /// </summary>
    internal static class GameScene
    {
        [Serializable]
        public class WorldFile
        {
            public List<string> rooms = new List<string>();
            public List<RoomBlock> roomBlocks = new List<RoomBlock>();
            public List<string> locations = new List<string>();
            public List<LocationZone> locationZones = new List<LocationZone>();
            public List<string> specialObjects = new List<string>();
            public List<SpecialObject> specialObjectPlaces = new List<SpecialObject>();
            public List<GameActivities.Entry> activities = new List<GameActivities.Entry>();
        }

        [Serializable]
        public class RoomBlock
        {
            public string startRoom = string.Empty;
            /// <summary>
            /// Build reads indexes 0, 1 and 2 of rooms and areas, so each array needs at least
            /// three entries; the default areas {10, 1, 4} become Vector3Int(10, 1, 4).
            /// </summary>
            public int[] rooms = { 1, 1, 1 };
            public int[] areas = { 10, 1, 4 };
            public Vector3 center = Vector3.zero;
            public Vector3 size = new Vector3(150f, 5f, 60f);
        }

        [Serializable]
        public class LocationZone
        {
            public string location = string.Empty;
            public Vector3 center = Vector3.zero;
            public Vector3 size = Vector3.one;
            public bool tracked = false;
            public string mapName = string.Empty;
        }

        /// <summary>
        /// A special object of the world, shown as its mode (SpecialObjectData.ActivationMode) combines its server id
        /// (one of specialObjects, turned on by the admins) and its local id (a vegetation level of the player's settings).
        /// </summary>
        [Serializable]
        public class SpecialObject
        {
            public string name = string.Empty;
            public string server = string.Empty;
            public string local = string.Empty;
            /// <summary>
            /// Build parses this with Enum.Parse, so it must name an ActivationMode member exactly,
            /// case included, or Build throws.
            /// </summary>
            public string mode = nameof(SpecialObjectData.ActivationMode.Server);
            public Vector3 center = Vector3.zero;
        }

        /// <summary>
        /// Parsed on first use and cached, so GameSceneParts.WorldParts reads the same rooms list
        /// that Build uses.
        /// </summary>
        public static WorldFile World => _world ??= JsonUtility.FromJson<WorldFile>(ShippedData.ReadText("event-world.json"));
        static WorldFile _world;

        public static void Build()
        {
            var world = World;
            var placing = new Placing();

            var enums = placing.Root("Enums");
            // Each container receives its names in order, so a name's id is its index in that
            // list; the holders below look up their ids by index in the same lists.
            Names<ActivityEnumContainer>(placing, enums, world.activities.Select(a => a.name));
            Names<RoomEnumContainer>(placing, enums, world.rooms);
            Names<LocationEnumContainer>(placing, enums, world.locations);
            Names<ActivitiesSlotsEnumContainer>(placing, enums, new string[0]);
            Names<WorldPartEnumContainer>(placing, enums, GameSceneParts.WorldParts);
            Names<SpecialObjectServerEnumContainer>(placing, enums, world.specialObjects);
            // The local ids are the program's own (its vegetation levels).
            Names<SpecialObjectLocalEnumContainer>(placing, enums, new string[0]);

            var modules = placing.Root("Modules");
            foreach (var type in new[] { typeof(WorldModule), typeof(NavigationModule), typeof(GameplaySystem), typeof(TriggeringSystem),
                         typeof(MaterialOverridesModule), typeof(DuplicateUsersService), typeof(MapConfigHolder), typeof(ChatConfigHolder),
                         typeof(FloatingWindowConfigHolder) })
                placing.Place(type, modules);

            var places = placing.Root("World");
            // The camera that bakes the map.
            AvatarsScene.Camera(placing, places, CameraKind.Second);
            // One RoomsHolder for each block, named after its start room.
            foreach (var block in world.roomBlocks)
                placing.Place<RoomsHolder>(places, true, block.startRoom, holder =>
                {
                    holder.transform.position = block.center;
                    holder._data._transformRooms = holder.transform;
                    // The index of the start room in world.rooms; with rooms ["None", "Lobby"] and
                    // startRoom "Lobby" this is 1, and a name missing from the list gives -1.
                    holder._data._startRoomId = world.rooms.IndexOf(block.startRoom);
                    holder._data._numRooms = new Vector3Int(block.rooms[0], block.rooms[1], block.rooms[2]);
                    holder._data._numAreas = new Vector3Int(block.areas[0], block.areas[1], block.areas[2]);
                    holder._data._size = block.size;
                });
            foreach (var zone in world.locationZones)
                placing.Place<LocationHolder>(places, true, zone.location, holder =>
                {
                    holder.transform.position = zone.center;
                    // The attribute's persistent names come first and the file's locations follow
                    // them. If Persistent holds 2 names, the zone of locations[0] gets id 2.
                    holder._data._locationId = new LocationEnumAttribute().Persistent.Concat(world.locations).ToList().IndexOf(zone.location);
                    holder._data._isTracked = zone.tracked;
                    // A zone shows on the map only when it has a map name, and that name is also
                    // its localization id.
                    holder._data._isVisibleOnMap = !string.IsNullOrEmpty(zone.mapName);
                    holder._data._nameOnMapLocalizationId = zone.mapName;
                    // The zone is a single box part of the file's size, placed at the holder's own
                    // transform.
                    holder._data._zone = new ZoneData { _transform = holder.transform, _parts = new List<PartData> { new PartData { _size = zone.size } } };
                });

            foreach (var special in world.specialObjectPlaces)
                placing.Place<SpecialObjectHolder>(places, true, special.name, holder =>
                {
                    holder.transform.position = special.center;
                    // A server name missing from specialObjects gives IndexOf -1, which Math.Max
                    // turns into id 0; the local id below is handled the same way.
                    holder._data._specialObjectServerId = Math.Max(0, world.specialObjects.IndexOf(special.server));
                    holder._data._specialObjectLocalId = Math.Max(0, new SpecialObjectLocalEnumAttribute().Persistent.IndexOf(special.local));
                    holder._data._activationMode = (SpecialObjectData.ActivationMode)Enum.Parse(typeof(SpecialObjectData.ActivationMode), special.mode);
                });

            // Places every concrete BaseGameScreen with its namespace's subviews; AdminPart sends
            // admin subviews into the admin panel, and a null result keeps the screen as parent.
            var canvas = placing.App<GameApp>(Placing.Concrete(typeof(BaseGameScreen)), AdminPart(placing));
            placing.Place<GamePopups>(canvas, true, "Popups");
            // Find only sees components that are already placed, so the steps that look up
            // subviews must follow App.
            RoleToggles(placing.Find<PlayerRolesSubview>());
            // A found player's row starts a private chat with them.
            SceneBuilder.Set(Placing.Get<UserItem>(placing.Find<FindPlayerSubview>(), "_itemPrefab"), "_toStartPrivateOnClick", true);
            // The slots id of "GameScreenSubviews" is also what Activate searches for when it adds
            // the HUD items next to these slots.
            Slots(placing, placing.Find<GameplayScreen>().transform, "GameScreenSubviews");
            Slots(placing, placing.Find<AdminParentSubview>().transform, "AdminSubviews");

            GameActivities.Build(placing, placing.Root("Activities"), world.activities);
            UserParts.Game(placing, places);
            GameSceneParts.Build(placing, modules, places);
            // Last, so every root wakes with the whole scene already in place.
            placing.Activate();
        }

        /// <summary>
        /// The character prefabs that the game's network service instantiates, by the kind's name.
        /// </summary>
        public static GameObject CharacterPrefab(string kind)
        {
            // Single throws unless exactly one game type is named kind + "Entity".
            var type = Placing.GameTypes.Single(t => t.Name == kind + "Entity");
            var prefab = Placing.Prefab(type, kind, c => ActivityGear.Character(c.transform, kind)).gameObject;
            // Only the local player's own character gets the snowball parts and user features,
            // with its selfie camera switched off.
            if (kind == nameof(PhotonPunService.PrefabIdKind.MyLocalCharacter))
            {
                ActivityParts.Snowballs(prefab.transform);
                UserParts.Features(prefab);
                // The selfie camera waits until a selfie starts.
                prefab.GetComponentInChildren<Selfie>(true).gameObject.SetActive(false);
            }
            // Every kind except the network character gets the snowballs mirror.
            if (kind != nameof(PhotonPunService.PrefabIdKind.NetworkCharacter)) ActivityResults.SnowballsMirror(prefab.transform);
            return prefab;
        }

        // The admin tools sit in the admin panel; the parts of a tool sit in the tool of their namespace.
        static Func<Type, Transform> AdminPart(Placing placing)
        {
            return type =>
            {
                // Returning null leaves a non-admin subview under its screen.
                if (!type.Namespace.StartsWith(typeof(AdminParentSubview).Namespace, StringComparison.Ordinal)) return null;
                var panel = placing.Find<AdminParentSubview>().transform;
                // Admin tools themselves go straight into the panel.
                if (typeof(BaseAdminSubview).IsAssignableFrom(type)) return panel;
                var tool = Placing.Concrete(typeof(BaseAdminSubview)).FirstOrDefault(t => t.Namespace == type.Namespace);
                // PlaceOnce adds a tool only once, even when several parts share its namespace; a
                // part whose namespace has no tool falls back to the default parent.
                return tool == null ? null : placing.PlaceOnce(tool, panel, false).transform;
            };
        }

        // The role toggles' template sits in the selected player's panel, where the subview puts its copies.
        static void RoleToggles(PlayerRolesSubview subview)
        {
            // The selected player's UI is read by its serialized field name, through the base
            // classes.
            var selected = Placing.Get<object>(subview, "_selectedPlayerUI");
            var toggles = Placing.Node("toggles", Placing.Get<GameObject>(selected, "_container").transform);
            SceneBuilder.Set(selected, "_togglePrefab", SceneBuilder.Add<Toggle>(toggles, "togglePrefab"));
        }

        static void Names<T>(Placing placing, Transform parent, IEnumerable<string> names) where T : Component
        {
            // The container is named after its type, and the name sequence is copied into a list
            // at this point, so a lazy Select is evaluated only once.
            placing.Place<T>(parent, true, typeof(T).Name, container => SceneBuilder.Set(container, "_names", names.ToList()));
        }

        static void Slots(Placing placing, Transform parent, string slots)
        {
            placing.Place<ActivitiesSlots>(parent, true, slots, holder =>
                SceneBuilder.Set(holder, "_slotsId", SlotsId(slots)));
        }

        public static int SlotsId(string name)
        {
            // The index among the attribute's persistent slot names, or -1 when the name is not
            // among them.
            return new ActivitiesSlotsEnumAttribute().Persistent.IndexOf(name);
        }
    }
}
