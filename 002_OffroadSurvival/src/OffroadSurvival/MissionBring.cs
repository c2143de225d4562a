/*
 * Bring-item mission step. Activate shows the object, stores the progress callback and asks the
 * quest NPC to offer the bring quest, handing it OnAcceptQuest as the callback. When the player
 * accepts, the player's bag is counted for items matching the prefab's Item. If enough are held,
 * they are removed and full progress is reported. Deactivate withdraws the quest from the NPC and
 * hides the object.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionBring : MissionHelper
    {
        [SerializeField]
        private MissionGiver questNPC;

        [SerializeField]
        private GameObject needItemPrefab;

        [SerializeField]
        private int count;

        public MissionGiver QuestNPC
        {
            get => questNPC;
            set => questNPC = value;
        }

        public GameObject NeedItemPrefab => needItemPrefab;
        public int NeedCountItems => count;

        private void Awake()
        {
        }

        public override void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            gameObject.SetActive(true);
            this.onUpdateProgress = onUpdateProgress;

            questNPC.ActivateForBringQuest(OnAcceptQuest);
        }

        public override void Deactivate()
        {
            questNPC.DeactivateBringQuest();
            gameObject.SetActive(false);
        }

        private void OnAcceptQuest()
        {
            PlayerInventory inventory = LevelManager.Instance.CurrentLevel.Player.Inventory;
            int itemCount = 0;

            Item curItem = needItemPrefab.GetComponent<Item>();
            foreach (InventorySocket socket in inventory.Bag.GetSockets())
            {
                if (socket.CurrentItem != null && socket.CurrentItem.Compare(curItem))
                {
                    itemCount += socket.Count;
                }
            }

            // Counts are summed over all matching sockets, so 2 and 3 in separate sockets meet a
            // need of 5; with too few items nothing is removed or reported.
            if (itemCount >= this.count)
            {
                inventory.Bag.RemoveCustomItem(curItem, this.count);
                onUpdateProgress.Invoke(1f);
            }
        }

        private System.Action<float> onUpdateProgress;
    }
}
