/*
 * Received-card panel for business cards, supplying the message ids shown on receiving and on
 * saving.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Core.Constants;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    public class BusinessCardReceivedSubview : BaseCardReceivedSubview<BusinessCardData>
    {
        protected override string ReceivedMessageId => "act.cont.BusinessReceived";
        protected override string SavedMessageId => LocalizationId.ActContBusinessSaved;
    }
}
