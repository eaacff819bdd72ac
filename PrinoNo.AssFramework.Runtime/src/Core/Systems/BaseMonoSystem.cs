/*
 * Empty abstract base deriving MonoBehaviour system types from MonoSingleton<T>.
 */
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.Core.Systems
{
    public abstract class BaseMonoSystem<T> : MonoSingleton<T> where T : MonoBehaviour
    {

    }
}
