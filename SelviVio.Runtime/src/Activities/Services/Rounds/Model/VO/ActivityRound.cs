/*
 * Read-only view of an activity's round, decoded from its shared session record: the round
 * counter, the state flags, the turn counter, and, in the Int slot, the id of the user whose turn
 * it is.
 */
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;


namespace SelviVio.Runtime.Activities.Services.Rounds.Model.VO
{
    public readonly struct ActivityRound
    {
        public readonly short Round;
        public readonly RoundStates States;
        public readonly short Turn;
        public readonly int UserIdWhoseTurn;

        public ActivityRound(UniversalSerializedData data)
        {
            Round = data.Short0;
            States = (RoundStates)data.Byte;
            Turn = data.Short1;
            UserIdWhoseTurn = data.Int;
        }
    }
}
