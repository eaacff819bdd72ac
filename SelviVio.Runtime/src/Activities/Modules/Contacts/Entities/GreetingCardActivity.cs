/*
 * Receives and records greeting cards using the shared card activity logic.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Entities
{
    public class GreetingCardActivity : BaseCardActivity<GreetingCardData>
    {
    }
}
