/*
 * Exposes a card count and returns a CardItem prefab for a given index.
 */
using SelviVio.Runtime.Activities.Modules.Contacts.Components.Items;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Model.Interfaces
{
    public interface ICardsProvider
    {
        int CardsCount { get; }

        CardItem GetCardPrefab(int index);
    }
}
