/*
 * Groups StoredDataContainer instances by an integer container id and forwards each call to the
 * container for that id, which it gets through CollectionsUtil.GetOrAddNew. Version tracking stays
 * separate for each container, so the same dataId in two containers holds two independent entries.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored
{
    public class StoredDataContainersMap<T> where T : StoredSerializedData
    {
        private readonly Dictionary<int, StoredDataContainer<T>> _containerById =
            new Dictionary<int, StoredDataContainer<T>>();

        public TData GetOrInit<TData>(int containerId, int dataId) where TData : T, new()
        {
            return GetContainer(containerId).GetOrInit<TData>(dataId);
        }

        public T GetOrNull(int containerId, int dataId) => GetContainer(containerId).GetOrNull(dataId);

        public bool HasData(int containerId, int dataId) => GetContainer(containerId).HasData(dataId);

        public bool UpdateIfNeed(int containerId, T data, bool incrementVersionMode = true)
        {
            return GetContainer(containerId).UpdateIfNeed(data, incrementVersionMode);
        }
        
        public void ResetData() => _containerById.Clear();
        
        /// <summary>
        /// Drops one whole container along with its entries and versions. ResetData drops every
        /// container.
        /// </summary>
        public void ResetDataFor(int containerId) => _containerById.Remove(containerId);

        private StoredDataContainer<T> GetContainer(int containerId)
        {
            return CollectionsUtil.GetOrAddNew(containerId, _containerById);
        }
    }
}
