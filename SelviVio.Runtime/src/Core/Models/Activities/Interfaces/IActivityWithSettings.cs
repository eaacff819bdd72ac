/*
 * An activity that also supplies a settings prefab GameObject.
 */
using UnityEngine;

namespace SelviVio.Runtime.Core.Models.Activities.Interfaces
{
    public interface IActivityWithSettings : IActivity
    {
        GameObject GetSettingsPrefab();
    }
}
