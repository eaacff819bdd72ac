/*
 * Send panel for greeting cards, supplying the message id shown after sending.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    public class GreetingCardSendSubview : BaseCardSendSubview<GreetingCardData>
    {
        protected override string SentMessageId => "act.cont.GreetingSent";
    }
}
