// Stand-in for UniTask's player-loop runner (Cysharp.Threading.Tasks): work items polled once a frame on the engine loop's thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal static class UniTaskLoop
    {
        private static readonly List<Func<bool>> Items = new List<Func<bool>>();
        private static readonly List<Func<bool>> Added = new List<Func<bool>>();
        private static bool _hooked;

        // The item is first polled on the next frame; it is polled each frame until it returns true.
        public static void Add(Func<bool> item)
        {
            lock (Added)
            {
                Added.Add(item);
                if (!_hooked)
                {
                    _hooked = true;
                    EngineLoop.FrameUpdate += Run;
                }
            }
        }

        // Stand-in only: EngineLoop.Reset drops the pending work.
        public static void Clear()
        {
            lock (Added) Added.Clear();
            Items.Clear();
        }

        private static void Run()
        {
            lock (Added)
            {
                Items.AddRange(Added);
                Added.Clear();
            }

            var kept = 0;
            for (var i = 0; i < Items.Count; i++)
            {
                bool done;
                try
                {
                    done = Items[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }

                if (!done)
                {
                    Items[kept++] = Items[i];
                }
            }

            Items.RemoveRange(kept, Items.Count - kept);

            lock (Added)
            {
                if (Items.Count == 0 && Added.Count == 0)
                {
                    _hooked = false;
                    EngineLoop.FrameUpdate -= Run;
                }
            }
        }
    }
}
