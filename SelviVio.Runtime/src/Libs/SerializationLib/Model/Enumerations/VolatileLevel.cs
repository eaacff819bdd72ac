/*
 * Volatile distribution scopes; NoVolatileDistribution is 0, the default, and the rest match
 * ChannelNames volatile prefix names.
 */
namespace SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations {

    public enum VolatileLevel {
        NoVolatileDistribution,
        Activity,
        Room,
        NearbyRooms,
        Shared
    }
}
