/*
 * Receives and records business cards using the shared card activity logic.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Entities
{
    public class BusinessCardActivity : BaseCardActivity<BusinessCardData>
    {
    }
}
