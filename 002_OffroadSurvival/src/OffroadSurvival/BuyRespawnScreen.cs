/*
 * Offers a way to the shop when the player has no respawn left: the shop click swaps this screen
 * for the shop screen and then opens its respawn offer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
    public class BuyRespawnScreen : GUIScreen
    {
        public void ShopClick()
        {
            var shopScreen = GUIController.Instance.FoundScreen<ShopScreen>();
            GUIController.Instance.HideCurrentScreen();
            GUIController.Instance.PushScreen(shopScreen, true);
            // The coroutine runs on the shop screen that was just pushed, and it waits one frame
            // before calling RespawnOnClick.
            shopScreen.StartCoroutine(ShowRespawnShop(shopScreen));
        }

        private IEnumerator ShowRespawnShop(ShopScreen shopScreen)
        {
            yield return null;
            shopScreen.RespawnOnClick();
        }

        public void BackClick()
        {           
            GUIController.Instance.HideCurrentScreen();
        }
    }
}
