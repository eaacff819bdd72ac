/*
 * Exercises an event bus that routes each event by its runtime type. It covers plain handlers for
 * one exact type, abstract handlers that see every subclass, predicate filters, and removal. It
 * also checks that dispatch carries on past a throwing handler or a nested dispatch. Handlers
 * register through the IEventBusHandling view and events go out through Dispatching. Each handler
 * appends a tag to _calls so their order can be asserted.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Patterns.EventBus;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class EventBusTests
    {
        public class BaseEvent { public int Value; }
        public class ChatEvent : BaseEvent { }
        public class PollEvent : BaseEvent { }

        private readonly EventBus<BaseEvent> _bus = new EventBus<BaseEvent>();
        private readonly List<string> _calls = new List<string>();

        private IEventBusHandling<BaseEvent> Handling => _bus;

        private void OnChat(ChatEvent e) => _calls.Add("chat" + e.Value);

        [Fact]
        public void Dispatch_ReachesOnlyHandlersOfTheExactRuntimeType()
        {
            Handling.AddHandler<ChatEvent>(OnChat);
            Handling.AddHandler<BaseEvent>(e => _calls.Add("base"));

            _bus.Dispatching.Dispatch(new ChatEvent { Value = 1 });
            // Passing a PollEvent as BaseEvent reaches no handler. The single "base" entry comes
            // from the plain BaseEvent below, so matching is by runtime type, not by type
            // argument.
            _bus.Dispatching.Dispatch<BaseEvent>(new PollEvent());
            _bus.Dispatching.Dispatch(new BaseEvent());

            Assert.Equal(new[] { "chat1", "base" }, _calls);
        }

        [Fact]
        public void AbstractHandler_GetsEverySubclassUntilRemoved()
        {
            Action<BaseEvent> handler = e => _calls.Add(e.GetType().Name);
            Handling.AddAbstractHandler(handler);
            Handling.AddHandler<ChatEvent>(OnChat);

            // The abstract handler runs before OnChat for the same ChatEvent, and once it is
            // removed the last PollEvent reaches nobody.
            _bus.Dispatching.Dispatch(new ChatEvent { Value = 1 });
            _bus.Dispatching.Dispatch(new PollEvent());
            Handling.RemoveAbstractHandler(handler);
            _bus.Dispatching.Dispatch(new PollEvent());

            Assert.Equal(new[] { "ChatEvent", "chat1", "PollEvent" }, _calls);
        }

        [Fact]
        public void Predicate_FiltersWhichEventsAHandlerGets()
        {
            Handling.AddHandler<ChatEvent>(OnChat, e => e.Value > 1);

            _bus.Dispatching.Dispatch(new ChatEvent { Value = 1 });
            _bus.Dispatching.Dispatch(new ChatEvent { Value = 2 });

            Assert.Equal(new[] { "chat2" }, _calls);
        }

        [Fact]
        public void RemoveHandler_MatchesByMethodAndTarget()
        {
            Handling.AddHandler<ChatEvent>(OnChat);
            Handling.AddHandler<ChatEvent>(OnChat);

            // A new delegate for the same method and target removes both earlier registrations,
            // since nothing runs.
            Handling.RemoveHandler<ChatEvent>(new Action<ChatEvent>(OnChat));
            _bus.Dispatching.Dispatch(new ChatEvent());

            Assert.Empty(_calls);
        }

        [Fact]
        public void ThrowingHandler_DoesNotStopTheOthers()
        {
            Handling.AddHandler<ChatEvent>(e => throw new InvalidOperationException());
            Handling.AddHandler<ChatEvent>(OnChat);

            _bus.Dispatching.Dispatch(new ChatEvent { Value = 3 });

            Assert.Equal(new[] { "chat3" }, _calls);
        }

        [Fact]
        public void NestedDispatchOfTheSameType_LetsTheOuterHandlersFinish()
        {
            // While Value 1 is being handled, the first handler dispatches Value 2, whose handlers
            // finish before the outer dispatch reaches OnChat.
            Handling.AddHandler<ChatEvent>(e => { if (e.Value == 1) _bus.Dispatching.Dispatch(new ChatEvent { Value = 2 }); });
            Handling.AddHandler<ChatEvent>(OnChat);

            _bus.Dispatching.Dispatch(new ChatEvent { Value = 1 });

            Assert.Equal(new[] { "chat2", "chat1" }, _calls);
        }
    }
}
