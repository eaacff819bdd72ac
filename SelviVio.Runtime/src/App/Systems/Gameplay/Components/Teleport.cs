/*
 * Teleports the local character when its conditions are met, either to a location id or to a zone,
 * depending on the serialized mode.
 */
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Systems.Gameplay.Components
{
    [RequireComponent(typeof(ConditionsContainer))]
    public sealed class Teleport : BaseConditionsHandler, IWithEnumAttributes
    {
        private enum Mode { Location, Zone }

        [SerializeField] private Mode _mode;
        [LocationEnum]
        [SerializeField] private int _locationId = 1;
        /// <summary>
        /// Used only in Zone mode.
        /// </summary>
        [SerializeField] private ZoneData _zone = new();

        protected override void HandleConditionsRespected()
        {
            if (_mode == Mode.Location)
            {
                CharacterModule.TeleportMe(_locationId);
            }
            else
            {
                CharacterModule.TeleportMe(_zone);
            }
        }

        private void OnEnable()
        {
            if (_mode == Mode.Zone)
            {
                // Each enable flags the zone's values for update through ZoneUtil, but only in
                // Zone mode, since Location mode never reads the zone.
                ZoneUtil.MarkAsNeedUpdateValues(_zone);
            }
        }
    }
}
