/*
 * Empty abstract base deriving system types from Singleton<T>, which needs a parameterless
 * constructor.
 */
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;

namespace PrinoNo.AssFramework.Runtime.Core.Systems
{
    public abstract class BaseSystem<T> : Singleton<T> where T : new()
    {
        
    }
}
