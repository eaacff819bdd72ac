/*
 * Empty abstract base deriving MonoBehaviour service types from MonoSingleton<T>.
 */
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.Core.Services
{
    public abstract class BaseMonoService<T> : MonoSingleton<T> where T : MonoBehaviour
    {

    }
}
