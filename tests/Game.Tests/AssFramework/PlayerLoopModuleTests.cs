/*
 * Tests the player loop module by registering objects for its update, late-update and fixed-update
 * loops and counting calls over simulated frames. Looped counts each callback and runs an OnUpdate
 * hook, which lets a test change registrations or throw in the middle of an update. The tests
 * cover duplicate adds, removal before a frame, changes made during iteration and an object that
 * throws.
 */
using System;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests.AssFramework
{
    public class PlayerLoopModuleTests : EngineTest
    {
        /// <summary>
        /// Implements all three interfaces so that one instance can be registered in each loop
        /// separately.
        /// </summary>
        private class Looped : IUpdateLooped, ILateUpdateLooped, IFixedUpdateLooped
        {
            public int Updates, LateUpdates, FixedUpdates;
            public Action OnUpdate = () => { };

            public void ProcessUpdate()
            {
                Updates++;
                OnUpdate();
            }

            public void ProcessLateUpdate() => LateUpdates++;
            public void ProcessFixedUpdate() => FixedUpdates++;
        }

        private static Looped AddToAll()
        {
            var looped = new Looped();
            // The casts choose which loop's Add receives the object, since Looped fits all three.
            PlayerLoopModule.Add((IUpdateLooped)looped);
            PlayerLoopModule.Add((ILateUpdateLooped)looped);
            PlayerLoopModule.Add((IFixedUpdateLooped)looped);
            return looped;
        }

        [Fact]
        public void AddedObject_IsCalledInEachLoopEveryFrame()
        {
            var looped = AddToAll();

            // After two frames each counter is 2, so in this simulated loop every frame runs fixed
            // update exactly once.
            EngineLoop.Frames(2);

            Assert.Equal(2, looped.Updates);
            Assert.Equal(2, looped.LateUpdates);
            Assert.Equal(2, looped.FixedUpdates);
        }

        [Fact]
        public void AddedTwice_RunsTwice_AndEachRemoveUndoesOneAdd()
        {
            var looped = new Looped();
            PlayerLoopModule.Add(looped as IUpdateLooped);
            // The same object added twice is kept twice, so a single frame calls it twice.
            PlayerLoopModule.Add(looped as IUpdateLooped);
            EngineLoop.Frame();
            Assert.Equal(2, looped.Updates);

            PlayerLoopModule.Remove(looped as IUpdateLooped);
            EngineLoop.Frame();
            // One Remove drops only one of the two entries: 2 calls plus 1 gives 3.
            Assert.Equal(3, looped.Updates);
        }

        [Fact]
        public void AddedAndRemovedBeforeTheFrame_IsNeverCalled()
        {
            var looped = AddToAll();
            PlayerLoopModule.Remove((IUpdateLooped)looped);
            // The fixed-update registration is left in place, so it alone runs once in the next
            // frame.
            PlayerLoopModule.Remove((ILateUpdateLooped)looped);

            EngineLoop.Frame();

            Assert.Equal(0, looped.Updates);
            Assert.Equal(0, looped.LateUpdates);
            Assert.Equal(1, looped.FixedUpdates);
        }

        [Fact]
        public void ChangesMadeDuringUpdate_ApplyFromTheNextFrame()
        {
            var first = new Looped();
            var added = new Looped();
            // Changes made inside an update are deferred: in frame 1 only first runs (1, 0); in
            // frame 2 first is gone and added runs (1, 1).
            first.OnUpdate = () =>
            {
                PlayerLoopModule.Remove(first as IUpdateLooped);
                PlayerLoopModule.Add(added as IUpdateLooped);
            };
            PlayerLoopModule.Add(first as IUpdateLooped);

            EngineLoop.Frame();
            Assert.Equal((1, 0), (first.Updates, added.Updates));

            EngineLoop.Frame();
            Assert.Equal((1, 1), (first.Updates, added.Updates));
        }

        [Fact]
        public void ThrowingObject_DoesNotStopTheOthers()
        {
            var throwing = new Looped { OnUpdate = () => throw new InvalidOperationException() };
            var other = new Looped();
            PlayerLoopModule.Add(throwing as IUpdateLooped);
            PlayerLoopModule.Add(other as IUpdateLooped);

            EngineLoop.Frames(2);

            // The other object still gets both updates although the throwing one throws in every
            // frame.
            Assert.Equal(2, other.Updates);
        }
    }
}
