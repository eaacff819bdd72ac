/*
 * Received-card panel for greeting cards, supplying the message ids shown on receiving and on
 * saving.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Core.Constants;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    public class GreetingCardReceivedSubview : BaseCardReceivedSubview<GreetingCardData>
    {
        protected override string ReceivedMessageId => "act.cont.GreetingReceived";
        protected override string SavedMessageId => LocalizationId.ActContGreetingSaved;
    }
}
