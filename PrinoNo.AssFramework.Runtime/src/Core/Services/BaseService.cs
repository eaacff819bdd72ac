/*
 * Empty abstract base deriving service types from Singleton<T>, which needs a parameterless
 * constructor.
 */
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;

namespace PrinoNo.AssFramework.Runtime.Core.Services
{
    public abstract class BaseService<T> : Singleton<T> where T : new()
    {
        
    }
}
