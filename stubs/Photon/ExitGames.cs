// Stand-in for Photon's common client types (ExitGames.Client.Photon): the property Hashtable (a missing key reads
// as null), the transport protocols and the debug levels.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        // Applies a change set the way the server does: a null value removes the key.
        internal void MergeChanges(Hashtable changes)
        {
            foreach (var pair in changes)
            {
                if (pair.Value == null) Remove(pair.Key);
                else base[pair.Key] = pair.Value;
            }
        }
    }

    public enum ConnectionProtocol : byte { Udp = 0, WebSocketSecure = 5 }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}
