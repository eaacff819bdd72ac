/*
 * Empty abstract base deriving module types from Singleton<T>, which needs a parameterless
 * constructor.
 */
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;

namespace PrinoNo.AssFramework.Runtime.Core.Modules
{
    public abstract class BaseModule<T> : Singleton<T> where T : new()
    {
        
    }
}
