/*
 * Shows the mission a quest giver offers: its localized name and description, reward icons built
 * from a prefab, and a target panel for find-item or bring missions. Init stores the giver zone,
 * and OnEnable rebuilds the panel from that zone's current mission. Init therefore has to run
 * before the screen becomes active, or the panel keeps the earlier data. ActivateMission starts
 * the mission through the zone, logs an analytics event outside debug mode and closes the screen
 * via BackButtonClick, which also notifies the items-screen listener.
 */
using System.Collections.Generic;
using VALRABEX.Localization;
using OffroadSurvival.Config;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class QuestGiverScreen : GUIScreen
    {
        [SerializeField]
        private GameObject rewardPrefab;

        [SerializeField]
        private Text missionNameText;

        [SerializeField]
        private Text missionDescriptionText;

        [SerializeField]
        private Text targetText;

        [SerializeField]
        private Transform rewardContainer;

        [SerializeField]
        private Text rewardText;

        [SerializeField]
        private Transform targetContainer;

        [SerializeField]
        private GUIRewardIcon targetIcon;

        private MissionGiverZone interactionZone;

        private IItemsScreen itemsScreenListener;

        /// <summary>
        /// Reward icons created by the last rebuild; ClearMissionInfoPanel destroys them and
        /// empties the list before the next rebuild.
        /// </summary>
        private List<GUIRewardIcon> rewardIcons = new List<GUIRewardIcon>();

        private List<GUIRewardIcon> targetIcons = new List<GUIRewardIcon>();

        protected override void UpdateListener()
        {
            if (gameListener != null)
            {
                // Null when the listener doesn't implement IItemsScreen, in which case closing
                // skips the notification.
                itemsScreenListener = gameListener as IItemsScreen;
            }
            else
            {
                itemsScreenListener = null;
            }
        }

        public void Init(MissionGiverZone interactionZone)
        {
            this.interactionZone = interactionZone;
        }

        public void BackButtonClick()
        {
            if (itemsScreenListener != null)
            {
                // The listener is told about the close before the GUI returns to the previous
                // screen.
                itemsScreenListener.OnCloseScreen();
            }
            GUIController.Instance.ShowLastScreen();
        }

        private void OnEnable()
        {
            // Unity calls this each time the object is enabled, so the panel is refreshed on every
            // show.
            UpdateMissionPanel();
        }

        public void ClearMissionInfoPanel()
        {
            missionDescriptionText.text = string.Empty;
            foreach (GUIRewardIcon rewardIcon in rewardIcons)
            {
                Object.Destroy(rewardIcon.gameObject);
            }
            // Destroy takes effect later in the frame, so the list is emptied here to stop the
            // next clear from touching these objects again.
            rewardIcons.Clear();
            foreach (GUIRewardIcon targetIcon in targetIcons)
            {
                Object.Destroy(targetIcon.gameObject);
            }
            targetIcons.Clear();
        }

        private void UpdateMissionPanel()
        {
            // Unity's implicit bool check also treats a destroyed zone as missing; with no zone
            // the panel is left as it was.
            if (!interactionZone)
            {
                return;
            }
            ClearMissionInfoPanel();
            // Localization keys are the mission tag plus a suffix; for example, tag "m1" reads
            // "m1.name" and "m1.description".
            missionNameText.text = LocalizationService.Instance.GetTextByKey(interactionZone.CurrentMissionInfo.tag + ".name");
            missionDescriptionText.text = LocalizationService.Instance.GetTextByKey(interactionZone.CurrentMissionInfo.tag + ".description");
            // The reward container and its label are hidden when the mission has no reward items.
            rewardContainer.gameObject.SetActive(interactionZone.CurrentMissionInfo.rewardItems.Length > 0);
            rewardText.gameObject.SetActive(interactionZone.CurrentMissionInfo.rewardItems.Length > 0);
            MissionRewardItem[] rewardItems = interactionZone.CurrentMissionInfo.rewardItems;
            foreach (MissionRewardItem missionRewardItem in rewardItems)
            {
                GameObject rewardObject = Object.Instantiate(rewardPrefab);
                // Passing false for worldPositionStays keeps the prefab's local layout under the
                // container.
                rewardObject.transform.SetParent(rewardContainer, false);
                GUIRewardIcon rewardIcon = rewardObject.GetComponent<GUIRewardIcon>();
                if (rewardIcon != null)
                {
                    // The icon comes from the Item component on the reward's prefab and is shown
                    // with the reward count.
                    rewardIcon.Init(missionRewardItem.item.GetComponent<Item>().Icon, missionRewardItem.count);
                }
                rewardIcons.Add(rewardIcon);
            }
            // Only find-item and bring missions show a target; any other type hides the target
            // container.
            if (interactionZone.CurrentMissionInfo.type == MissionType.FindItem)
            {
                FindItemMissionInfo findItemMissionInfo = interactionZone.CurrentMissionInfo as FindItemMissionInfo;
                targetContainer.gameObject.SetActive(true);
                targetText.text = LocalizationService.Instance.GetTextByKey("missionscreen.target.finditem");
                if (targetIcon != null)
                {
                    // A find-item target is always shown with a count of one.
                    targetIcon.Init(findItemMissionInfo.itemPrefab.GetComponent<Item>().Icon, 1);
                }
            }
            else if (interactionZone.CurrentMissionInfo.type == MissionType.Bring)
            {
                targetContainer.gameObject.SetActive(true);
                targetText.text = LocalizationService.Instance.GetTextByKey("missionscreen.target.bring");
                // The bring target needs the running mission instance; if MissionManager finds
                // none, the container and label are shown but the icon isn't updated.
                Mission mission = MissionManager.Instance.FindMission(interactionZone.CurrentMissionInfo);
                if (mission != null)
                {
                    MissionBring missionBring = (mission as MissionScene).Helper as MissionBring;
                    if (missionBring != null)
                    {
                        // Shows the item the bring helper needs and how many of it.
                        targetIcon.Init(missionBring.NeedItemPrefab.GetComponent<Item>().Icon, missionBring.NeedCountItems);
                    }
                }
            }
            else
            {
                targetContainer.gameObject.SetActive(false);
            }
        }

        public void ActivateMission()
        {
            if (interactionZone != null)
            {
                if (!GameManager.Instance.IsDebug)
                {
                    Dictionary<string, object> eventData = new Dictionary<string, object>();
                    // Analytics records the giver's GameObject name.
                    eventData.Add("giverName", interactionZone.gameObject.name);
                    Analytics.CustomEvent("TakeQuest", eventData);
                }
                interactionZone.ActivateInteract();
                // Closing after activation notifies the listener and returns to the previous
                // screen.
                BackButtonClick();
            }
        }
    }
}
