/*
 * Sending side of an event bus, contravariant in the base type TBase.
 */
namespace PrinoNo.CoreLib.Runtime.Patterns.EventBus
{
	public interface IEventBusDispatching<in TBase>
	{
		void Dispatch<T>(T data) where T : TBase;
	}
}
