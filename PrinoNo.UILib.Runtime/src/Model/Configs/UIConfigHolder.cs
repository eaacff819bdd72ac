/*
 * Exposes UIConfig through the generic ConfigHolder component, running in edit mode as well.
 */
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;

namespace PrinoNo.UILib.Runtime.Model.Configs
{
    [ExecuteAlways]
    public class UIConfigHolder : ConfigHolder<UIConfig>
    {
    }
}
