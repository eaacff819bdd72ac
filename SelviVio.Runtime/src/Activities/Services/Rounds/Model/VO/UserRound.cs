/*
 * Read-only view of one user's round, decoded from their session record. It uses the same slots as
 * ActivityRound, but here Int holds the activity the user has joined, not a user id.
 */
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;


namespace SelviVio.Runtime.Activities.Services.Rounds.Model.VO
{
    public readonly struct UserRound
    {
        public readonly int ActivityId;
        public readonly short Round;
        public readonly RoundStates States;
        public readonly short Turn;

        public UserRound(UniversalSerializedData data)
        {
            ActivityId = data.Int;
            Round = data.Short0;
            States = (RoundStates)data.Byte;
            Turn = data.Short1;
        }
    }
}
