/*
 * Send panel for business cards, supplying the message id shown after sending.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    public class BusinessCardSendSubview : BaseCardSendSubview<BusinessCardData>
    {
        protected override string SentMessageId => "act.cont.BusinessSent";
    }
}
