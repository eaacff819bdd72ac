/*
 * Holds while AvatarsModule.IsCustomizerMode equals _isCustomizerMode. UpdateStateImpl is attached
 * to both the enter and exit events. With the default true it holds inside customizer mode; set to
 * false, it holds outside it.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public class CustomizerModeCondition : BaseCondition
    {
        [SerializeField]
        private bool _isCustomizerMode = true;

        protected override void AddHandlersImpl()
        {
            AvatarsModule.OnEnterCustomizerMode += UpdateStateImpl;
            AvatarsModule.OnExitCustomizerMode += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            AvatarsModule.OnEnterCustomizerMode -= UpdateStateImpl;
            AvatarsModule.OnExitCustomizerMode -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected() => AvatarsModule.IsCustomizerMode == _isCustomizerMode;
    }
}
