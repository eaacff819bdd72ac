/*
 * Checks delayed calls on a fresh MonoBehaviour holder. CallAfter waits for game time and
 * CallAfterFrames counts frames. A call scheduled while the holder's object is inactive never
 * runs, even after the object is reactivated. Each test counts runs in _calls.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class CoroutinesUtilTests : EngineTest
    {
        private class Holder : MonoBehaviour { }

        private readonly Holder _holder;
        private int _calls;

        public CoroutinesUtilTests() => _holder = NewObject("Holder").AddComponent<Holder>();

        [Fact]
        public void CallAfter_RunsWhenTheDelayHasPassed()
        {
            CoroutinesUtil.CallAfter(0.5f, _holder, () => _calls++);

            // 0.4 s is short of the 0.5 s delay, and 0.2 s more makes 0.6 s, which is past it, so
            // exactly one run is expected.
            EngineLoop.RunFor(0.4f);
            Assert.Equal(0, _calls);

            EngineLoop.RunFor(0.2f);
            Assert.Equal(1, _calls);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void CallAfterFrames_RunsAfterThatManyFrames(int frames)
        {
            _holder.CallAfterFrames(() => _calls++, frames);

            // For frames = 3, two frames give no run and two more must give exactly one.
            EngineLoop.Frames(frames - 1);
            Assert.Equal(0, _calls);

            EngineLoop.Frames(2);
            Assert.Equal(1, _calls);
        }

        [Fact]
        public void InactiveHolder_DropsTheAction()
        {
            _holder.gameObject.SetActive(false);
            CoroutinesUtil.CallAfter(0.1f, _holder, () => _calls++);
            CoroutinesUtil.CallNextFrame(_holder, () => _calls++);

            _holder.gameObject.SetActive(true);
            EngineLoop.RunFor(1f);

            Assert.Equal(0, _calls);
        }
    }
}
