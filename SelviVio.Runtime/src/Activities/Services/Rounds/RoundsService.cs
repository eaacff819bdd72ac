/*
 * Runs turn-based rounds between players by keeping each participant's round state in shared
 * session records and working out agreement from them. Each user writes their own session: state
 * flags, votes, round and turn. Once a vote reaches MinVotes, the voter also writes the activity
 * session, which serves as the shared round. Incoming session events refresh two static caches,
 * may move the local user from preparing to in progress, recount votes per activity, and raise the
 * static events that the condition and visualizer components listen to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Services.Rounds.Model.Enumerations;
using SelviVio.Runtime.Activities.Services.Rounds.Model.VO;
using SelviVio.Runtime.App.Models.Players;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;


namespace SelviVio.Runtime.Activities.Services.Rounds
{
    public class RoundsService : BaseService<RoundsService>
    {
        /// <summary>
        /// Number of counted votes of one kind needed before a voter writes the outcome into the
        /// activity session.
        /// </summary>
        public const int MinVotes = 2;

        /// <summary>
        /// Each event starts with an empty lambda, so it is never null even without subscribers.
        /// The int is an activity id, except in OnUserRoundStates, where it is a user id.
        /// OnWhoseTurn also passes the new turn user's id.
        /// </summary>
        public static event Action<int> OnActivityRoundStates = _ => { };
        public static event Action<int> OnUserRoundStates = _ => { };
        public static event Action<int> OnVotesRecalculated = _ => { };
        public static event Action<int, int> OnWhoseTurn = (_, _) => { };
        

        /// <summary>
        /// These caches are filled on first lookup and overwritten by the data handlers. Votes
        /// holds one count per activity and vote kind, written only by RecalculateVotes.
        /// </summary>
        private static readonly Dictionary<int, ActivityRound> ActivityRoundById = new Dictionary<int, ActivityRound>();
        private static readonly Dictionary<int, UserRound> UserRoundById = new Dictionary<int, UserRound>();
        private static readonly Dictionary<int, RoundStates, int> Votes = new Dictionary<int, RoundStates, int>();

        /// <summary>
        /// The factories are held in static fields so every cache lookup reuses one delegate
        /// instead of converting the method group on each call.
        /// </summary>
        private static readonly Func<int, ActivityRound> FuncActivityRound = CreateActivityRound;
        private static readonly Func<int, UserRound> FuncUserRound = CreateUserRound;

        /// <summary>
        /// Runs once, on first use of the type, and from then on session updates feed the caches.
        /// </summary>
        static RoundsService()
        {
            ActivitiesModel.DataEvents.AddHandler<UniversalSessionActivityData>(ActivityDataHandler);
            UsersModel.DataEvents.AddHandler<UniversalSessionUserData>(UserDataHandler);
        }

        public static void ApplyState(int activityId, RoundStates state)
        {
            ActivityRound activityRound = GetActivityRound(activityId);
            UserRound userRound = GetUserRound(UsersModel.CurrentUserId);
            UniversalSessionUserData session = UsersModel.CurrentUniversalSession;
            UniversalSerializedData data = session.Data;

            // Only the state bits are replaced. Vote bits already on the local user's round
            // survive, so cancelling with None leaves the votes in place.
            state |= userRound.States & RoundStates.AllVotes;
            data.Byte = (byte)state;
            data.Int = activityId;
            data.Short0 = activityRound.Round;
            data.Short1 = activityRound.Turn;
            // Booking in targets the next round. If the activity is on round 3, the user stores 4,
            // so AreSameRound fails until a next-round majority raises the activity to 4.
            // EnsureCurrentUserStates then moves this user to InProgress.
            if ((state & RoundStates.AllStates) == RoundStates.InPreparing) data.Short0 = (short)(activityRound.Round + 1);

            if ((state & RoundStates.AllStates) == RoundStates.InProgress) data.IntArray = new int[] { UnityEngine.Random.Range(0, int.MaxValue) };

            CommunicationSystem.SendSessionUser(session, VolatileLevel.NearbyRooms);
        }

        public static void ApplyVote(int activityId, RoundStates vote)
        {
            int oldVotesNum = GetVotesNum(activityId, vote);
            ActivityRound activityRound = GetActivityRound(activityId);
            UserRound userRound = GetUserRound(UsersModel.CurrentUserId);
            UniversalSessionUserData session = UsersModel.CurrentUniversalSession;
            UniversalSerializedData data = session.Data;

            Debug.Log($"!!!{vote} + {userRound.States} => {userRound.States & RoundStates.AllStates} => {vote | userRound.States & RoundStates.AllStates}");
            // & binds tighter than |, so this is the vote plus the user's state bits. Any earlier
            // vote flag is dropped and replaced by this one.
            RoundStates states = vote | userRound.States & RoundStates.AllStates;
            short round = activityRound.Round;
            short turn = activityRound.Turn;
            int whoseTurnUserId = activityRound.UserIdWhoseTurn;
            // The local vote is added only if it is not already counted. With one other counted
            // vote, 1 + 1 = 2 reaches MinVotes. If this user's vote is already one of 2 counted, 0
            // is added and it is still a majority.
            bool isMajority = oldVotesNum + (IsVoteCounted(activityId, activityRound, userRound, vote) ? 0 : 1) >= MinVotes;

            data.Int = activityId;

            if (isMajority)
            {
                // Any majority increments the turn. IsVoteCounted requires matching turns, so
                // every vote cast in the old turn stops counting once the records update.
                turn++;

                //Check NextRound
                if (vote == RoundStates.VoteNextTurn)
                {
                    // This tests the activity states read before the vote. A preparing or winning
                    // activity starts a new round, and the voter takes the first turn.
                    if (activityRound.States.HasFlag(RoundStates.InPreparing) ||
                        activityRound.States.HasFlag(RoundStates.Winning))
                    {
                        round++;
                        states = RoundStates.InProgress;
                        whoseTurnUserId = UsersModel.CurrentUserId;
                        data.IntArray = new[] { UnityEngine.Random.Range(0, int.MaxValue) };
                    }
                }

                //Check AppointNextUser
                if (vote == RoundStates.VoteNextTurn && activityRound.States.HasFlag(RoundStates.InProgress))
                {
                    // Candidates are observed players whose current session data place them in
                    // this activity and round with InProgress set. Sorting by id makes the
                    // rotation order deterministic.
                    List<int> usersSortedById = PlayersModel
                        .GetAllObservedPlayers()
                        .Where(id =>
                        {
                            UniversalSerializedData data = UsersModel.GetUniversalSession(id).Data;
                            UserRound userRound = new UserRound(data);

                            bool isCompatible = AreCompatible(activityId, userRound);
                            bool isSameRound = AreSameRound(activityRound, userRound);

                            return isCompatible && isSameRound && userRound.States.HasFlag(RoundStates.InProgress);
                        })
                        .OrderBy(i => i)
                        .ToList();

                    if (usersSortedById.Count > 0)
                    {
                        // Moves to the next id and wraps around. With [3, 7, 9], 7 gives 9 and 9
                        // gives 3. If the current turn user is absent, IndexOf returns -1 and 3 is
                        // chosen.
                        int index = (usersSortedById.IndexOf(whoseTurnUserId) + 1) % usersSortedById.Count;
                        whoseTurnUserId = usersSortedById[index];
                    }

                    // Plain InProgress, like Winning below, clears the voter's vote flags.
                    states = RoundStates.InProgress;
                }

                if (vote == RoundStates.VoteWinnerAccept)
                {
                    states = RoundStates.Winning;
                }
            }

            // The user record is sent on every vote, majority or not, and carries the incremented
            // turn when a majority was reached.
            data.Byte = (byte)states;
            data.Int = activityId;
            data.Short0 = round;
            data.Short1 = turn;

            CommunicationSystem.SendSessionUser(session, VolatileLevel.NearbyRooms);

            if (isMajority)
            {
                // Only a majority voter writes the activity session. Here Int is the turn user's
                // id, as ActivityRound reads it.
                UniversalSessionActivityData activitySession = ActivitiesModel.GetOrInitSession<UniversalSessionActivityData>(activityId, 0);

                activitySession.Data.Byte = (byte)states;
                activitySession.Data.Int = whoseTurnUserId;
                activitySession.Data.Short0 = round;
                activitySession.Data.Short1 = turn;

                CommunicationSystem.SendSessionActivity(activitySession);
            }
        }

        /// <summary>
        /// Returns the cached round, building it from the activity session on the first request for
        /// that id.
        /// </summary>
        public static ActivityRound GetActivityRound(int activityId)
        {
            return CollectionsUtil.GetOrAdd(activityId, ActivityRoundById, FuncActivityRound);
        }

        public static UserRound GetUserRound(int userId)
        {
            return CollectionsUtil.GetOrAdd(userId, UserRoundById, FuncUserRound);
        }

        /// <summary>
        /// Returns the count last stored by RecalculateVotes for this activity and vote kind.
        /// </summary>
        public static int GetVotesNum(int activityId, RoundStates vote)
        {
            return CollectionsUtil.GetOrAddNew(activityId, vote, Votes);
        }

        private static ActivityRound CreateActivityRound(int activityId)
        {
            UniversalSessionActivityData session = ActivitiesModel.GetOrInitSession<UniversalSessionActivityData>(activityId, 0);
            
            return new ActivityRound(session.Data);
        }

        private static UserRound CreateUserRound(int userId)
        {
            UniversalSessionUserData session = UsersModel.GetUniversalSession(userId);

            return new UserRound(session.Data);
        }
        
        private static void ActivityDataHandler(UniversalSessionActivityData data)
        {
            // The cache is updated first because the two steps after it read GetActivityRound and
            // must see the new round.
            UpdateActivityRound(data);
            EnsureCurrentUserStates(data.ActivityId);
            RecalculateVotes(data.ActivityId);
        }
        
        private static void UserDataHandler(UniversalSessionUserData data)
        {
            int userId = data.UserId;
            UserRound round = new UserRound(data.Data);
            
            UpdateUserRound(userId, round);
            // Votes are recounted for the activity named in the incoming user data, which is the
            // activity this user's vote applies to.
            RecalculateVotes(round.ActivityId);
        }

        private static void UpdateActivityRound(UniversalSessionActivityData data)
        {
            int activityId = data.ActivityId;
            ActivityRound newActivityRound = new ActivityRound(data.Data);
            ActivityRound oldActivityRound = GetActivityRound(activityId);
            bool stateHasChanged = newActivityRound.States != oldActivityRound.States;
            int whoseTurnUserId = newActivityRound.UserIdWhoseTurn;
            bool whoseTurnHasChanged = whoseTurnUserId != oldActivityRound.UserIdWhoseTurn;
            
            // Events are raised only after the cache is replaced, so subscribers see the new
            // values. They fire on a change of state flags or turn user, not of the round or turn
            // counters alone.
            ActivityRoundById[activityId] = newActivityRound;
            
            if (stateHasChanged) OnActivityRoundStates.SafeInvoke(activityId);
            if (whoseTurnHasChanged) OnWhoseTurn.SafeInvoke(activityId, whoseTurnUserId);
        }
        
        private static void UpdateUserRound(int userId, UserRound round)
        {
            UserRound oldActivityRound = GetUserRound(userId);
            bool stateHasChanged = round.States != oldActivityRound.States;
            
            UserRoundById[userId] = round;
            
            if (stateHasChanged) OnUserRoundStates.SafeInvoke(userId);
        }

        /// <summary>
        /// Moves the local user from preparing to in progress once the round they booked into has
        /// started: same activity and round, with the activity InProgress and the user InPreparing.
        /// </summary>
        private static void EnsureCurrentUserStates(int activityId)
        {
            ActivityRound activityRound = GetActivityRound(activityId);
            bool isActivityRoundInProgress = activityRound.States.HasFlag(RoundStates.InProgress);

            UserRound userRound = GetUserRound(UsersModel.CurrentUserId);
            bool isUserRoundInPreparing = userRound.States.HasFlag(RoundStates.InPreparing);

            bool isCompatible = AreCompatible(activityId, userRound);
            bool isSameRound = AreSameRound(activityRound, userRound);

            bool isValid = isCompatible && isSameRound 
                           && isActivityRoundInProgress && isUserRoundInPreparing;

            if (isValid) ApplyState(activityId, RoundStates.InProgress);
        }
        
        /// <summary>
        /// Recounts each of the four vote kinds, then notifies listeners once for the activity.
        /// </summary>
        private static void RecalculateVotes(int activityId)
        {
            RecalculateVotes(activityId, RoundStates.VoteCustom);
            RecalculateVotes(activityId, RoundStates.VoteNextTurn);
            RecalculateVotes(activityId, RoundStates.VoteWinnerAccept);
            RecalculateVotes(activityId, RoundStates.VoteWinnerReject);

            OnVotesRecalculated.SafeInvoke(activityId);
        }

        /// <summary>
        /// Counts from the players' current session data, not from the UserRoundById cache.
        /// </summary>
        private static void RecalculateVotes(int activityId, RoundStates vote)
        {
            IEnumerable<int> observedPlayers = PlayersModel.GetAllObservedPlayers();
            int votesNum = 0;
            ActivityRound activityRound = GetActivityRound(activityId);

            foreach (int id in observedPlayers)
            {
                UniversalSerializedData data = UsersModel.GetUniversalSession(id).Data;
                UserRound userRound = new UserRound(data);

                if (IsVoteCounted(activityId, activityRound, userRound, vote))
                {
                    votesNum++;
                }
            }

            Votes.Set(activityId, vote, votesNum);
        }

        private static bool IsVoteCounted(int activityId, ActivityRound activityRound, UserRound userRound, RoundStates vote)
        {
            bool isCompatible = AreCompatible(activityId, userRound);
            bool isSameRound = AreSameRound(activityRound, userRound);
            bool isSameTurn = AreSameTurn(activityRound, userRound);

            // A vote counts only when the user's record has the same activity, round and turn as
            // the activity record, so votes left from earlier turns or rounds are ignored.
            return isCompatible && isSameRound && isSameTurn && userRound.States.HasFlag(vote);
        }
        
        private static bool AreCompatible(int activityId, UserRound userRound)
        {
            return activityId == userRound.ActivityId;
        }

        private static bool AreSameRound(ActivityRound activityRound, UserRound userRound)
        {
            return userRound.Round == activityRound.Round;
        }

        private static bool AreSameTurn(ActivityRound activityRound, UserRound userRound)
        {
            return userRound.Turn == activityRound.Turn;
        }
    }
}
