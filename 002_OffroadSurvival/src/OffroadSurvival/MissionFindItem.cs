/*
 * Finishes a mission when the player's bag gets a chosen item. On activation it listens to the
 * bag. It tracks add and remove events for items whose unique tag matches the configured prefab.
 * When an interaction with the bag ends while that flag is set, it reports success.
 */
using UnityEngine;

namespace OffroadSurvival { 
    public class MissionFindItem : Mission, IContainerListener {
        private ItemContainer playerInventory;
        private Config.FindItemMissionInfo itemMissionInfo;

        private bool itemExist;

        public MissionFindItem(Config.MissionInfo info, bool isStory) : base(info, isStory)
        {
            this.itemMissionInfo = info as Config.FindItemMissionInfo;
        }

        protected override void OnMissionActivated()
        {
            PlayerControl player = LevelManager.Instance.CurrentLevel.Player;
            if (player != null)
            {
                // With no player at activation, no listener is set and the mission cannot
                // complete.
                playerInventory = player.Inventory.Bag;
                playerInventory.AddContainerListener(this);
            }
        }

        protected override void OnMissionDeactivated()
        {
            if (playerInventory != null)
            {
                playerInventory.RemoveContainerListener(this);
                playerInventory = null;
            }
        }

        public void OnItemRemove(Item item)
        {
            // Items are matched by the UniqueTag of the Item component on the prefab, not by
            // object identity.
            if (item.UniqueTag == itemMissionInfo.itemPrefab.GetComponent<Item>().UniqueTag)
            {
                itemExist = false;
            }
        }

        public void OnItemAdded(Item item, int count)
        {
            if (item.UniqueTag == itemMissionInfo.itemPrefab.GetComponent<Item>().UniqueTag)
            {
                itemExist = true;
            }
        }

        public void OnFinishInteraction()
        {
            // Checks only the flag from the last matching add or remove event, not the bag's
            // contents.
            if (itemExist)
            {               
                MissionManager.Instance.FinishMission(info.tag, true);
            }
        }
    }
}
