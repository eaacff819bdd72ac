/*
 * A user row for sanctions: it shows the user's complaint count, sanction kinds and note, and a
 * marker while the user is under sanctions. Sanction data comes from UsersModel and complaint data
 * from SanctionsModel, and SanctionsUtil formats both.
 */
using SelviVio.Runtime.App.Screens.Game.Admin.Components;

using UnityEngine;
using TMPro;

using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Components
{
    public class SanctionsUserItem : BaseUserItem
    {
        [SerializeField]
        private GameObject _gameObjectUnderSanctions = default;
        [SerializeField]
        private BaseTextLocalizer _textNote = default;
        [SerializeField]
        private BaseTextLocalizer _textNumComplaints = default;
        [SerializeField]
        private TMP_Text _textSanctionKinds = default;

        /// <summary>
        /// A two-slot argument buffer reused on every refresh, so formatting the complaint count
        /// does not allocate a new array each time.
        /// </summary>
        private readonly object[] _forFormat = new object[2];

        public override void UpdateView()
        {
            SanctionsInfo info = UsersModel.GetSanctionsInfo(UserId);
            SanctionsUtil.UpdateNumComplaints(SanctionsModel.GetComplaints(UserId), _textNumComplaints, _forFormat);
            SanctionsUtil.UpdateSanctionKinds(_textSanctionKinds, StringBuilder, info.SanctionKinds);
            SanctionsUtil.UpdateNote(_textNote, info.NoteId);
            // The marker shows only when the numeric value of the sanction flags is above 1, so
            // values 0 and 1 both count as not under sanctions.
            _gameObjectUnderSanctions.SetActive((byte)info.SanctionKinds > 1);
        }
    }
}
