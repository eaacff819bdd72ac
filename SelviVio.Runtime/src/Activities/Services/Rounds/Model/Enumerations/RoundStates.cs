/*
 * Byte flag set of round states. AllStates is 1|2|64 = 67 and AllVotes is 4|8|16|32 = 60, so the
 * two groups share no bits.
 */
using System;

namespace SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations
{
    [Flags]
    public enum RoundStates : byte
    {
        AllStates = InPreparing | InProgress | Winning,
        None = 0,
        AllVotes = VoteCustom | VoteNextTurn | VoteWinnerAccept | VoteWinnerReject,
        InPreparing = 1,
        InProgress = 2,
        VoteCustom = 4,
        VoteNextTurn = 8,
        VoteWinnerAccept = 16,
        VoteWinnerReject = 32,
        Winning = 64,
    }
}
