/*
 * Typed messaging contract. Handlers subscribe per data type, optionally filtered by a predicate,
 * and data goes either to one user id as private data or out generally; IsConnectedToSend reports
 * whether sending is possible.
 */
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using System;

namespace SelviVio.Runtime.Core.Models.Communication.Interfaces
{
    public interface IDataCommunication
    {
        bool IsConnectedToSend { get; }

        void AddHandler<T>(Action<T> handler, Predicate<T> predicate = null) where T : VolatileSerializedData, new();
        void RemoveHandler<T>(Action<T> handler) where T : VolatileSerializedData, new();

        void Send<T>(int toUserId, T data) where T : VolatilePrivateData;
        void Send<T>(T data) where T : VolatileSerializedData;
    }
}
