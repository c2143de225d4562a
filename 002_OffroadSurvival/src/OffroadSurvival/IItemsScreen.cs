/*
 * Screen callbacks for closing, and for consuming or destroying an item at a socket index.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IItemsScreen
    {
        void OnCloseScreen();
        void OnConsumeItemButtonClick(Item item, int socketIndex);
        void OnDestroyItem(Item item, int socketIndex);
    }
}
