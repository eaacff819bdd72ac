/*
 * While running, mirrors the sanctions stored in this activity's UniversalServerActivityData into
 * UsersModel, and turns apply and cancel requests into edits of that record, which is then sent to
 * the server. The record holds parallel arrays: IntArray has the user ids, and the same index in
 * BoolArray, ByteArray, LongArray and StringArray holds that user's notify flag, sanction kinds,
 * reasons mask and note id. Apply and cancel do not update UsersModel themselves; UsersModel
 * changes only through UpdateSanctions, which runs on start and on each data event for this
 * activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Systems.Communication;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.App.Utils;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Entities
{
    public class SanctionsActivity : ActivityWithSettings<SanctionsSettings>
    {
        /// <summary>
        /// Handlers are added after the base start, and UpdateSanctions then applies the stored
        /// state right away rather than waiting for the next data event.
        /// </summary>
        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            CommunicationSystem.Data.AddHandler<ComplaintVolatileData>(ComplaintVolatileHandler, IsSuitable);
            ActivitiesModel.DataEvents.AddHandler<UniversalServerActivityData>(UniversalServerActivityHandler);
            SanctionsModel.OnWantApplySanctions += WantApplySanctionsHandler;
            SanctionsModel.OnWantCancelSanctions += WantCancelSanctionsHandler;

            UpdateSanctions();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();

            // Removes exactly the handlers added in StartActivityRunning, so a finished activity
            // no longer reacts to complaints or requests.
            CommunicationSystem.Data.RemoveHandler<ComplaintVolatileData>(ComplaintVolatileHandler);
            ActivitiesModel.DataEvents.RemoveHandler<UniversalServerActivityData>(UniversalServerActivityHandler);
            SanctionsModel.OnWantApplySanctions -= WantApplySanctionsHandler;
            SanctionsModel.OnWantCancelSanctions -= WantCancelSanctionsHandler;
        }

        /// <summary>
        /// Shows the minimal loading indicator and sends the whole record; PopupsUtil handles
        /// success and failure.
        /// </summary>
        private static void SendSanctions(UniversalServerActivityData data)
        {
            Loading.ShowMinimal();
            CommunicationSystem.SendServerActivity(data, PopupsUtil.ProcessSuccess, PopupsUtil.ProcessFail);
        }

        /// <summary>
        /// Writes one user's data to the same index in four arrays; each must already be longer
        /// than index, and IntArray is left unchanged.
        /// </summary>
        private static void SetSanctions(UniversalSerializedData universal, int index, SanctionsInfo info)
        {
            universal.BoolArray[index] = info.NotifyUser;
            universal.ByteArray[index] = (byte)info.SanctionKinds;
            universal.LongArray[index] = info.ReasonsMask;
            universal.StringArray[index] = info.NoteId;
        }

        private static void ComplaintVolatileHandler(ComplaintVolatileData data)
        {
            // Only a user holding the SanctionsAdmin role passes complaints on to SanctionsModel;
            // for anyone else they are dropped.
            if (UsersModel.HasCurrentRole(PlayerRoleIds.SanctionsAdmin))
            {
                SanctionsModel.HandleComplaint(data);
            }
        }

        private UniversalServerActivityData GetUniversalActivityData()
        {
            return ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(_activityId, 0);
        }

        private void UniversalServerActivityHandler(UniversalServerActivityData data)
        {
            // Data events come for every activity, so only this activity's record causes a
            // refresh.
            if (data.ActivityId == _activityId)
            {
                UpdateSanctions();
            }
        }

        /// <summary>
        /// Assumes all five arrays have the same length as IntArray. Example: with IntArray [7, 9]
        /// and SanctionsUserIds {7, 12}, users 7 and 9 get their stored info, 12 is set to None,
        /// and SanctionsUserIds becomes [7, 9]. Cancelled users stay in the arrays, so they keep a
        /// WasUnderSanctions entry instead of being cleared.
        /// </summary>
        private void UpdateSanctions()
        {
            UniversalSerializedData data = GetUniversalActivityData().Data;
            string[] stringArray = data.StringArray;
            bool[] boolArray = data.BoolArray;
            long[] longArray = data.LongArray;
            byte[] byteArray = data.ByteArray;
            int[] userIds = data.IntArray;

            for (int i = 0; i < userIds.Length; i++)
            {
                int userId = userIds[i];
                SanctionsInfo info = new SanctionsInfo()
                {
                    NoteId = stringArray[i],
                    NotifyUser = boolArray[i],
                    ReasonsMask = longArray[i],
                    SanctionKinds = (SanctionKinds)byteArray[i],
                };
                UsersModel.ChangeSanctions(userId, info);
            }

            // The query is deferred, and it runs in the foreach below while SanctionsUserIds still
            // holds the previous ids; doing ReplaceWith first would leave nothing to clear.
            IEnumerable<int> userIdsForClear = SanctionsModel.SanctionsUserIds.Where(id => Array.IndexOf(userIds, id) < 0);
            foreach (int userId in userIdsForClear)
            {
                UsersModel.ChangeSanctions(userId, SanctionsInfo.None);
            }
            
            // Stores the current ids so the next update can find users who were dropped.
            PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased.CollectionsUtil.ReplaceWith(
                SanctionsModel.SanctionsUserIds,
                userIds
            );
        }

        /// <summary>
        /// A known user is overwritten in place. A new user is added at the end of all five arrays
        /// with default values and then filled. Example: with IntArray [7, 9], applying to 12 gives
        /// index 2 and arrays of length 3. Each array is rebuilt with ToArray, so they stay the
        /// same length.
        /// </summary>
        private void WantApplySanctionsHandler(int userId, SanctionsInfo info)
        {
            UniversalServerActivityData serverActivityData = GetUniversalActivityData();
            UniversalSerializedData data = serverActivityData.Data;
            int index = Array.IndexOf(data.IntArray, userId);

            if (index < 0)
            {
                index = data.IntArray.Length;
                data.BoolArray = data.BoolArray.Append(false).ToArray();
                data.ByteArray = data.ByteArray.Append<byte>(0).ToArray();
                data.IntArray = data.IntArray.Append(userId).ToArray();
                data.LongArray = data.LongArray.Append(0L).ToArray();
                data.StringArray = data.StringArray.Append(string.Empty).ToArray();
            }

            SetSanctions(data, index, info);
            SendSanctions(serverActivityData);
        }

        private void WantCancelSanctionsHandler(int userId, bool notifyUser)
        {
            UniversalServerActivityData serverActivityData = GetUniversalActivityData();
            UniversalSerializedData data = serverActivityData.Data;
            int index = Array.IndexOf(data.IntArray, userId);

            // Cancelling keeps the user's entry: the kinds become WasUnderSanctions, and the note
            // and reasons mask are emptied. A user who is not in the record is ignored, and
            // nothing is sent.
            if (index >= 0)
            {
                SanctionsInfo info = new SanctionsInfo()
                {
                    NoteId = string.Empty,
                    NotifyUser = notifyUser,
                    ReasonsMask = 0L,
                    SanctionKinds = SanctionKinds.WasUnderSanctions,
                };
                SetSanctions(data, index, info);
                SendSanctions(serverActivityData);
            }
        }
    }
}
