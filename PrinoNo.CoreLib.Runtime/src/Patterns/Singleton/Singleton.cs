/*
 * Creates one T per closed type with new T() during static initialization.
 */
namespace PrinoNo.CoreLib.Runtime.Patterns.Singleton
{
    public abstract class Singleton<T> where T : new()
    {
        public static T Instance { get; private set; } = new T();
    }
}
