/*
 * Empty abstract base deriving MonoBehaviour module types from MonoSingleton<T>.
 */
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.Core.Modules
{
    public abstract class BaseMonoModule<T> : MonoSingleton<T> where T : MonoBehaviour
    {

    }
}
