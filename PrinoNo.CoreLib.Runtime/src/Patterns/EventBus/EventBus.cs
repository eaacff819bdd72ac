/*
 * Routes events of types derived from TBase to handlers registered under an exact type, with each
 * type getting its own HandlersContainer in _containerByType. Dispatch first feeds every
 * registered abstract type that the event's runtime type strictly derives from, then the container
 * for the runtime type itself. _abstractTypes keeps one entry per registration, so a type stays
 * active until all of its abstract handlers are removed. _abstractTypesDistinct is the copy
 * Dispatch walks, so each base container runs once per event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Patterns.EventBus
{
  public class EventBus<TBase> : IEventBusHandling<TBase>
                               , IEventBusDispatching<TBase>
  {
    private readonly List<Type> _abstractTypes         = new List<Type>();
    private readonly List<Type> _abstractTypesDistinct = new List<Type>();

    private readonly Dictionary<Type, BaseHandlersContainer> _containerByType = new Dictionary<Type, BaseHandlersContainer>();

    /// <summary>
    /// Every handling and dispatching member is an explicit interface implementation, so handing
    /// out only this view lets a caller send events without registering handlers.
    /// </summary>
    public IEventBusDispatching<TBase> Dispatching => this;

    void IEventBusHandling<TBase>.AddHandler<T>(Action<T> handler, Predicate<T> predicate) => AddHandler(handler, predicate);
    void IEventBusHandling<TBase>.RemoveHandler<T>(Action<T> handler) => RemoveHandler(handler);

    void IEventBusHandling<TBase>.AddAbstractHandler<TAbstract>(Action<TAbstract> handler)
    {
      _abstractTypes.Add(typeof(TAbstract));
      UpdateAbstractTypesDistinct();
      // The handler sits in the container for TAbstract itself; derived events reach it only
      // because TAbstract was added to the list above.
      AddHandler(handler);
    }

    void IEventBusHandling<TBase>.RemoveAbstractHandler<TAbstract>(Action<TAbstract> handler)
    {
      // List.Remove drops one occurrence, so a second registration of the same abstract type keeps
      // it in the distinct list.
      _abstractTypes.Remove(typeof(TAbstract));
      UpdateAbstractTypesDistinct();
      RemoveHandler(handler);
    }

    void IEventBusDispatching<TBase>.Dispatch<T>(T data)
    {
      // The lookup uses the runtime type, not T, so an event passed as its base type still reaches
      // handlers of its concrete type.
      Type type = data.GetType();

      DispatchAbstract(data, type);

      if (TryGetHandlersContainer(type, out BaseHandlersContainer typedContainer))
        typedContainer.Dispatch(data);
    }

    private void AddHandler<T>(Action<T> handler, Predicate<T> predicate = null) where T : TBase
    {
      GetHandlersContainer<T>().AddHandler(handler, predicate);
    }

    private void RemoveHandler<T>(Action<T> handler) where T : TBase
    {
      GetHandlersContainer<T>().RemoveHandler(handler);
    }

    private void UpdateAbstractTypesDistinct()
    {
      IEnumerable<Type> distinctTypes = _abstractTypes.Distinct();

      _abstractTypesDistinct.Clear();
      _abstractTypesDistinct.AddRange(distinctTypes);
    }

    private void DispatchAbstract<T>(T data, Type type) where T : TBase
    {
      for (int i = 0; i < _abstractTypesDistinct.Count; i++)
      {
        Type abstractType = _abstractTypesDistinct[i];
        // IsSubclassOf is false for the type itself and for interfaces. For example, with Hit
        // deriving from Damage and Damage registered as abstract, a Hit reaches Damage then Hit,
        // while a Damage reaches only the exact lookup.
        if (type.IsSubclassOf(abstractType) && TryGetHandlersContainer(abstractType, out BaseHandlersContainer typedContainer))
          typedContainer.Dispatch(data);
      }
    }

    private HandlersContainer<T> GetHandlersContainer<T>() where T : TBase
    {
      Type type = typeof(T);

      if (TryGetHandlersContainer(type, out BaseHandlersContainer container) == false)
      {
        container = new HandlersContainer<T>();
        _containerByType[type] = container;
      }

      // The entry under typeof(T) is only ever created here as HandlersContainer<T>, so the cast
      // holds.
      return (HandlersContainer<T>) container;
    }

    private bool TryGetHandlersContainer(Type type, out BaseHandlersContainer container)
    {
      return _containerByType.TryGetValue(type, out container);
    }

    private class HandlersContainer<T> : BaseHandlersContainer where T : TBase
    {
      private readonly List<Action<T>>        _buffer = new List<Action<T>>();
      private readonly List<HandlerInfo>      _infos  = new List<HandlerInfo>();

      public override void Dispatch(TBase data) => Dispatch((T) data);

      public void AddHandler(Action<T> handler, Predicate<T> predicate = null)
      {
        HandlerInfo info = new HandlerInfo(handler, predicate);
        _infos.Add(info);
      }

      public void RemoveHandler(Action<T> handler)
      {
        MethodInfo method = handler.Method;
        object target = handler.Target;

        // Matches by method and target rather than by delegate identity, so an equal delegate
        // created elsewhere still removes the handler. Every matching entry goes, whatever its
        // predicate, and walking backwards keeps the indices valid across RemoveAt.
        for (int i = _infos.Count - 1; i >= 0; --i)
        {
          HandlerInfo info = _infos[i];

          if (info.Method != method || info.Target != target)
            continue;

          _infos.RemoveAt(i);
        }
      }

      /// <summary>
      /// Matching handlers are copied to _buffer first, so handlers may add or remove handlers
      /// while the event is dispatching. A nested Dispatch of the same type on this container uses
      /// its own range at the end of _buffer, so it leaves the outer loop's range intact.
      /// </summary>
      private void Dispatch(T data)
      {
        int start = _buffer.Count;
        foreach (HandlerInfo info in _infos)
        {
          // Every predicate is tested before any handler runs, so predicates see the data as it
          // was when the dispatch began.
          if (info.Predicate == null || info.Predicate(data))
            _buffer.Add(info.Handler);
        }

        int end = _buffer.Count;
        for (int i = start; i < end; i++)
          ActionsUtil.SafeInvoke(_buffer[i], data);

        _buffer.RemoveRange(start, end - start);
      }

      private readonly struct HandlerInfo
      {
        public readonly Action<T>  Handler;
        public readonly MethodInfo Method;
        public readonly object     Target;
        public readonly Predicate<T> Predicate;

        public HandlerInfo(Action<T> handler, Predicate<T> predicate = null)
        {
          Handler   = handler;
          Method    = handler.Method;
          Target    = handler.Target;
          Predicate = predicate;
        }
      }
    }

    private abstract class BaseHandlersContainer
    {
      public abstract void Dispatch(TBase data);
    }
  }
}
