/*
 * Subscription side of an event bus: AddHandler requires a T with a parameterless constructor and
 * takes an optional predicate, while the abstract variants drop the new() constraint.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Patterns.EventBus
{
	public interface IEventBusHandling<in TBase>
	{
		void AddHandler<T>(Action<T> handler, Predicate<T> predicate = null) where T : TBase, new();

		void RemoveHandler<T>(Action<T> handler) where T : TBase, new();
		
		void AddAbstractHandler<TAbstract>(Action<TAbstract> handler) where TAbstract : TBase;

		void RemoveAbstractHandler<TAbstract>(Action<TAbstract> handler) where TAbstract : TBase;
	}
}
