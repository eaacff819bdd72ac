/*
 * Tests the string, path, threading, TSV, bit mask, angle and transform helpers, each starting
 * from the engine state that EngineTest resets. The threading test is the only one that drives
 * frames itself: it calls EngineLoop.Frame on the test thread so that actions queued by worker
 * threads get drained there.
 */
using System.Linq;
using System.Threading.Tasks;
using PrinoNo.CoreLib.Runtime.Components.Helpers;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class UtilsTests : EngineTest
    {
        /// <summary>
        /// The first three cases lose their leading number and trailing parts, but "Lamp_LODX"
        /// stays whole, so a LOD suffix without digits is kept.
        /// </summary>
        [Theory]
        [InlineData("01_Rock_AL_LOD2", "Rock")]
        [InlineData("Tree_n", "Tree")]
        [InlineData("12_Bench_lod10", "Bench")]
        [InlineData("Lamp_LODX", "Lamp_LODX")]
        public void SimplifyName_DropsLodSuffixNumericPrefixAndTextureSuffix(string name, string expected)
        {
            Assert.Equal(expected, StringUtil.SimplifyName(name));
        }

        /// <summary>
        /// "a/b" and "a/bc" share the characters "a/b" but only the segment "a", so the result is
        /// cut back to the last whole segment.
        /// </summary>
        [Theory]
        [InlineData("a/b", "a/b/c", "a/b")]
        [InlineData("a/b", "a/bc", "a")]
        [InlineData("a/bc/d", "a/bx", "a")]
        [InlineData("a/b", "a/b", "a/b")]
        public void CommonPath_EndsAtAWholeSegment(string x, string y, string expected)
        {
            Assert.Equal(expected, PathsUtil.GetCommonPath(x, y));
            // Swapping the arguments must give the same result.
            Assert.Equal(expected, PathsUtil.GetCommonPath(y, x));
        }

        [Fact]
        public void ThreadHelper_ActionsQueuedFromWorkerThreadsWhileTheMainThreadDrains_AllRunOnTheMainThread()
        {
            // The helper must exist before the workers start queuing into it.
            ThreadHelper.CreateInstanceIfNotYet();
            int main = System.Environment.CurrentManagedThreadId, ran = 0, offMain = 0;
            // Four workers queue 20000 actions each, 80000 in all.
            Task workers = Task.WhenAll(Enumerable.Range(0, 4).Select(_ => Task.Run(() =>
            {
                for (int i = 0; i < 20000; i++)
                    ThreadHelper.ExecuteOnMain(() => { ran++; offMain += System.Environment.CurrentManagedThreadId == main ? 0 : 1; });
            })));

            while (!workers.IsCompleted) EngineLoop.Frame();
            // One more frame runs whatever was queued after the last drain inside the loop.
            EngineLoop.Frame();

            Assert.Equal((80000, 0), (ran, offMain));
        }

        [Fact]
        public void Tsv_RoundTripsNewlinesInsideCells()
        {
            var line = ParsingUtil.CreateTsvLine("id", "first\nsecond");

            // The raw second line holds a backslash-n escape followed by a space, and the expected
            // cell is "y", a newline, then "z".
            var rows = ParsingUtil.ParseTsv(line + "\n" + "x\ty\\n z");

            Assert.Equal(new[] { "id", "first\nsecond" }, rows[0]);
            Assert.Equal(new[] { "x", "y\nz" }, rows[1]);
        }

        /// <summary>
        /// 0 plus bit 3 gives 8. For 8, bit 3 is already set, so it stays 8. For 5 (binary 101),
        /// bit 1 gives 111, which is 7.
        /// </summary>
        [Theory]
        [InlineData(0, 3, 8)]
        [InlineData(8, 3, 8)]
        [InlineData(5, 1, 7)]
        public void BitMask_AddContainsRemoveAndCount(int mask, int index, int added)
        {
            int result = BitMaskUtil.Add(mask, index);

            Assert.Equal(added, result);
            Assert.True(BitMaskUtil.Contains(result, index));
            Assert.False(BitMaskUtil.Contains(BitMaskUtil.Remove((long)result, index), index));
            // The bit count grows by one only when the bit was not set before.
            Assert.Equal(BitMaskUtil.CountBits(mask) + (BitMaskUtil.Contains(mask, index) ? 0 : 1), BitMaskUtil.CountBits(result));
        }

        /// <summary>
        /// 50 clamps to 30. -50 clamps to -30, which wraps to 330. -90 wraps to 270 and 450 wraps
        /// to 90.
        /// </summary>
        [Theory]
        [InlineData(50f, -30f, 30f, 30f)]
        [InlineData(-50f, -30f, 30f, 330f)]
        [InlineData(10f, -30f, 30f, 10f)]
        [InlineData(-90f, 0f, 360f, 270f)]
        [InlineData(450f, 0f, 360f, 90f)]
        public void ClampEulerAngle0360_ClampsToTheArcAndWraps(float angle, float min, float max, float expected)
        {
            Assert.Equal(expected, MathUtil.ClampEulerAngle0360(angle, min, max), 3);
        }

        [Fact]
        public void UnscaledConversions_IgnoreScaleAndRoundTrip()
        {
            // For the world point (1,2,5), the offset is (0,0,2), which the 90° turn about Y makes
            // local (-2,0,0). With the scale of 4 applied it would be (-0.5,0,0), so the expected
            // value shows the scale is ignored.
            var t = NewObject("Seat").transform;
            t.position = new Vector3(1, 2, 3);
            t.rotation = Quaternion.Euler(0, 90, 0);
            t.localScale = Vector3.one * 4;

            var local = TransformUtil.ToLocalUnscaled(t, new Vector3(1, 2, 5));

            Assert.True((local - new Vector3(-2, 0, 0)).sqrMagnitude < 1e-6f);
            Assert.True((TransformUtil.ToWorldUnscaled(t, local) - new Vector3(1, 2, 5)).sqrMagnitude < 1e-6f);
        }
    }
}
