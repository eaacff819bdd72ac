/*
 * Pairs a request callback with the tick interval at which CommunicationSystem's periodic request
 * routine invokes it.
 */
using System;
using SelviVio.Runtime.Core.Systems.Communication.Model.Enumerations;

namespace SelviVio.Runtime.Core.Systems.Communication.Model.Data
{
    public class RequestPermanentlyData
    {
        public RequestInterval Interval { get; set; }
        public Action RequestAction { get; set; }
    }
}
