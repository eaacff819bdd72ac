/*
 * When the activity starts running, passes the serialized PicturesPollData, one instance kept for
 * the component's lifetime, to PollsModule.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public class PicturesPollActivity : ActivityWithoutSettings
    {
        [SerializeField]
        private PicturesPollData _data = new PicturesPollData();

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            PollsModule.StartPicturesPoll(_data);
        }
    }
}
