/*
 * Holds a WorldPartsGroupData entry; RequireComponent makes Unity keep a ConditionsContainer on
 * the same GameObject as this holder.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Modules.World.Model.DataHolders
{
    [RequireComponent(typeof(ConditionsContainer))]
    public class WorldPartsGroupHolder : DataHolder<WorldPartsGroupData>, IWithEnumAttributes { }
}
