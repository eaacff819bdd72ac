/*
 * Byte enum of four bot kinds with implicit values 0 to 3.
 */
namespace SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations
{
    public enum BotsKind : byte
    {
        Moving,
        Seat,
        SeatClapping,
        Stand,
    }
}
