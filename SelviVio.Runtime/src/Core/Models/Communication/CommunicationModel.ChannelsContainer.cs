/*
 * Holds, for each channel data type T, the static lookups that CommunicationModel fills and reads.
 * These are channels by name and by broadcast, call or zone id, the active channels sorted by
 * priority and split by kind and mode, and cached filter delegates. Because this is a generic
 * static class, each T gets its own separate set of these collections.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Communication.Data;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using PrinoNo.CoreLib.Runtime.Data;

namespace SelviVio.Runtime.Core.Models.Communication
{
    public static partial class CommunicationModel
    {
        private static class ChannelsContainer<T> where T : BaseChannelData, new()
        {
            #region Helpers

            public class DictionaryKindModeChannels
            : Dictionary<CommunicationKind, CommunicationMode, List<T>> {}

            private class DictionaryKindModeFunc
            : Dictionary<CommunicationKind, CommunicationMode, Func<T, bool>> {}
            
            #endregion

            #region Getters

            /// <summary>
            /// Returns a stored predicate for one kind and mode, creating it on the first request,
            /// so repeated active-list updates reuse one delegate instead of allocating a new
            /// closure each time.
            /// </summary>
            public static Func<T, bool> GetFunc(CommunicationKind kind, CommunicationMode mode)
            {
                if (FuncByKindMode.TryGetValue(kind, mode, out var func) == false)
                {
                    func = c => c.Kind == kind && c.Mode == mode;
                    FuncByKindMode.Set(kind, mode, func);
                }
                return func;
            }

            #endregion

            #region Properties

            public static readonly DictionaryKindModeChannels ActiveByKindMode = new();
            public static readonly List<T> ActiveByPriority = new();
            public static readonly Dictionary<string, T> ByName = new();

            public static readonly Dictionary<int, T> ByBroadcast = new();
            /// <summary>
            /// Call channels need two keys, creator id and creation ticks, unlike broadcast and
            /// zone channels, which are found by a single id.
            /// </summary>
            public static readonly Dictionary<int, long, T> ByCall = new();
            public static readonly Dictionary<int, T> ByZone = new();

            public static readonly Func<T, bool> FuncIsActive = c => c.IsActive;
            public static readonly Func<T, int> FuncPriority = c => c.Priority;

            private static readonly DictionaryKindModeFunc FuncByKindMode = new();

            #endregion
        }
    }
}
