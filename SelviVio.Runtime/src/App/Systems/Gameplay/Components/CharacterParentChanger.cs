/*
 * Parents the local character under a chosen transform while its conditions hold, and detaches the
 * character again only if this component did the parenting.
 */
using SelviVio.Runtime.App.Modules.Character;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;

namespace SelviVio.Runtime.App.Systems.Gameplay.Components
{
    public sealed class CharacterParentChanger : BaseConditionsHandler
    {
        [SerializeField] private Transform _parent;

        private bool _wasParented;

        protected override void HandleState()
        {
            if (_conditions.AreRespected)
            {
                CharacterModule.ChangeMyCharacterParent(_parent);
                // The flag keeps the else branch from clearing a parent that another component
                // set.
                _wasParented = true;
            }
            else if (_wasParented)
            {
                CharacterModule.ChangeMyCharacterParent(null);
                _wasParented = false;
            }
        }
    }
}
