/*
 * Keeps the latest stored data for each DataId, together with the Version last accepted for it.
 * UpdateIfNeed replaces an entry only when the id is new, or when its Version is higher in
 * increment mode, or different with increment mode off. GetOrInit creates a blank entry without
 * recording a version, so the next non-null update for that id is always accepted.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored
{
    public class StoredDataContainer<T> where T : StoredSerializedData
    {
        private readonly Dictionary<int, T> _dataById = new Dictionary<int, T>();
        private readonly Dictionary<int, int> _lastHandledVersionById = new Dictionary<int, int>();

        public TData GetOrInit<TData>(int dataId) where TData : T, new()
        {
            if (!_dataById.ContainsKey(dataId))
            {
                _dataById[dataId] = new TData {DataId = dataId};
            }

            // Gives null if the entry for this id was stored as a different subtype of T.
            return _dataById[dataId] as TData;
        }

        public T GetOrNull(int dataId) => CollectionsUtil.GetOrNull(dataId, _dataById);

        public bool HasData(int dataId) => _dataById.ContainsKey(dataId);
        
        public bool UpdateIfNeed(T data, bool incrementVersionMode = true)
        {
            if (data != null)
            {
                int dataId = data.DataId;

                if (NeedUpdate(data, dataId, incrementVersionMode))
                {
                    _dataById[dataId] = data;
                    _lastHandledVersionById[dataId] = data.Version;

                    return true;
                }
            }

            return false;
        }

        public void ResetData()
        {
            _dataById.Clear();
            _lastHandledVersionById.Clear();
        }

        private bool NeedUpdate(T data, int dataId, bool incrementVersionMode)
        {
            if (!_dataById.ContainsKey(dataId))
            {
                return true;
            }

            if (!_lastHandledVersionById.ContainsKey(dataId))
            {
                return true;
            }

            int lastVersion = _lastHandledVersionById[dataId];
            int newVersion = data.Version;

            // With a last version of 5, version 6 is accepted in either mode, version 4 only when
            // incrementVersionMode is false, and version 5 never.
            return newVersion > lastVersion || (newVersion != lastVersion && !incrementVersionMode);
        }
    }
}
