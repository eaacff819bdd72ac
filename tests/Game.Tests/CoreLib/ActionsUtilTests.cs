/*
 * Checks the ActionsUtil helpers that run callbacks while catching their exceptions. These are
 * SafeInvoke on a multicast delegate and the AndClear forms on lists of actions or success/fail
 * pairs. Each test records calls in _calls and asserts which ones ran and that each list ends up
 * empty.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class ActionsUtilTests
    {
        private readonly List<string> _calls = new List<string>();

        [Fact]
        public void ThrowingTarget_DoesNotStopTheOtherTargets()
        {
            Action<int> action = v => _calls.Add("first" + v);
            action += _ => throw new InvalidOperationException();
            action += v => _calls.Add("last" + v);

            action.SafeInvoke(7);

            Assert.Contains("first7", _calls);
            // Assert.Single requires exactly one "last7", so the last target runs once even after
            // the throwing one.
            Assert.Single(_calls, "last7");
        }

        [Fact]
        public void SafeInvokeAndClear_RunsEachActionAndDropsOnesAddedMeanwhile()
        {
            var actions = new List<Action>();
            actions.Add(() => throw new InvalidOperationException());
            actions.Add(() =>
            {
                _calls.Add("second");
                // This action is added during the run, and it is neither run nor kept.
                actions.Add(() => _calls.Add("added"));
            });

            ActionsUtil.SafeInvokeAndClear(actions);

            Assert.Equal(new[] { "second" }, _calls);
            Assert.Empty(actions);
        }

        [Fact]
        public void SafeInvokeAndClear_CalledFromAnAction_LetsTheOuterActionsFinish()
        {
            var nested = false;
            var inner = new List<Action> { () => _calls.Add("inner") };
            var actions = new List<Action>
            {
                () => { if (nested) return; nested = true; inner.SafeInvokeAndClear(); },
                () => _calls.Add("outer")
            };

            // The first action runs the inner list once, guarded by nested. The inner call must
            // not cut the outer run short, so "outer" follows "inner".
            ActionsUtil.SafeInvokeAndClear(actions);

            Assert.Equal(new[] { "inner", "outer" }, _calls);
        }

        [Theory]
        [InlineData(true, "ok")]
        [InlineData(false, "fail")]
        public void SuccessFailActions_RunTheMatchingSideAndAreCleared(bool success, string expected)
        {
            // The second pair has null callbacks, which are passed over without a call or an
            // exception.
            var actions = new List<SuccessFailActions>
            {
                new SuccessFailActions(() => _calls.Add("ok"), () => _calls.Add("fail")),
                new SuccessFailActions(null, null)
            };

            if (success) ActionsUtil.SafeInvokeSuccessAndClear(actions);
            else ActionsUtil.SafeInvokeFailAndClear(actions);

            Assert.Equal(new[] { expected }, _calls);
            Assert.Empty(actions);
        }
    }
}
