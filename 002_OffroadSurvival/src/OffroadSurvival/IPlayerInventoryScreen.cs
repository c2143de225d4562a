/*
 * Internal GUI listener extension with the same two item methods and signatures that IItemsScreen
 * declares.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    interface IPlayerInventoryScreen : IGuiListener
    {
        void OnConsumeItemButtonClick(Item item, int socketIndex);
        void OnDestroyItem(Item item, int socketIndex);
    }
}
