/*
 * Lists missions from MissionManager under a Story, Other or Completed tab and shows details for
 * the selected mission. Choosing a tab runs SelectTab, which destroys the previous buttons and
 * clears the details panel. It then creates one button per matching mission, wires each to
 * ClickToMissionButton, and selects the first. ClickToMissionButton rebuilds the description, the
 * reward icons and the target section from the mission's info. The missionButtons and rewardIcons
 * lists hold the objects this screen created, so the next refresh can destroy them.
 */
using VALRABEX.Localization;
using OffroadSurvival.Config;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class MissionScreen : GUIScreen
    {
        [SerializeField]
        private GameObject             missionButtonPrefab;
        [SerializeField]
        private Transform              missionsContainer;
        [SerializeField]
        private ToggleGroup            tabsGroup;
        [SerializeField]
        private ToggleGroup            missionsToggleGroup;
        [SerializeField]
        private Toggle                 storyButtonFirst;
        [SerializeField]
        private GameObject             rewardPrefab; 
        [SerializeField]
        private Text                   missionDescriptionText;
        [SerializeField]
        private Transform              rewardPanel;
        [SerializeField]
        private Transform              rewardIconsContainer;
        [SerializeField]
        private Transform              targetContainer;
        [SerializeField]
        private GUIRewardIcon          targetIcon;
        [SerializeField]
        private Text                   targetText;
        /// <summary>
        /// Buttons created by the latest SelectTab; ClearMissionButtons destroys each one before a
        /// new list is built.
        /// </summary>
        private List<GUIMissionButton> missionButtons = new List<GUIMissionButton>();
        /// <summary>
        /// Reward icons for the mission currently displayed; ClearMissionInfoPanel destroys them
        /// whenever the details are rebuilt.
        /// </summary>
        private List<GUIRewardIcon> rewardIcons = new List<GUIRewardIcon>();
        private void Start()
        {
        }
        private void OnDisable()
        {
        }
        public void BackButtonClick()
        {
            // Every tab toggle in the group is switched off before the screen returns to the
            // previous one.
            tabsGroup.SetAllTogglesOff();
            GUIController.Instance.ShowLastScreen();
        }

        void OnEnable()
        {
            // SelectTab is called directly because setting isOn to the value it already has raises
            // no change event. Without this call, reopening the screen with the story toggle still
            // on would not rebuild the list.
            if (storyButtonFirst != null)
            {
                SelectTab(MissionTabType.Story);
                if (!storyButtonFirst.isOn)
                {
                    storyButtonFirst.isOn = true;
                }
            }
        }

        /// <summary>
        /// The mission button on the player screen and on the car screen is switched off while this
        /// screen is shown. A screen is only touched if it is currently showed.
        /// </summary>
        protected override void OnShow()
        {
            PlayerScreen playerScreen = GUIController.Instance.FoundScreen<PlayerScreen>();
            if (playerScreen.IsShowed)
            {
                playerScreen.SetMissionButtonState(false);
            }
            PlayerCarScreen carScreen = GUIController.Instance.FoundScreen<PlayerCarScreen>();
            if (carScreen.IsShowed)
            {
                carScreen.SetMissionButtonState(false);
            }
        }

        #region Tabs clicks
        /// <summary>
        /// A toggle reports both being turned on and being turned off. Acting only on true means a
        /// tab switch rebuilds the list once, for the tab just turned on.
        /// </summary>
        public void StoryClick(bool isChecked)
        {
            if (isChecked)
            {
                SelectTab(MissionTabType.Story);
            }
        }

        public void OtherClick(bool isChecked)
        {
            if (isChecked)
            {
                SelectTab(MissionTabType.Other);
            }
        }

        public void CompletedClick(bool isChecked)
        {
            if (isChecked)
            {
                SelectTab(MissionTabType.Completed);
            }
        }
        #endregion

        /// <summary>
        /// Finished missions go to the Completed tab and active missions are split by IsStory;
        /// missions in any other state appear in no tab.
        /// </summary>
        public void SelectTab(MissionTabType tabType)
        {
            var missions = MissionManager.Instance.AllMissions;
            MissionState state;
            // The checker value is a bit mask matched against 1 for a non-story mission and 2 for
            // a story mission: 1 selects non-story, 2 selects story, 3 selects both.
            byte checker = 0;
            if (tabType == MissionTabType.Other)
            {
                state = MissionState.Actived;
                checker = 1;
            }
            else if (tabType == MissionTabType.Story)
            {
                state = MissionState.Actived;
                checker = 2;
            }
            else
            {
                state = MissionState.Finished;
                checker = 3;
            }
            ClearMissionButtons();
            ClearMissionInfoPanel();

            foreach (Mission mission in missions)
            {
                int isStory = mission.IsStory ? 1 : 0;
                // Example: a story mission gives 1 + 1 = 2. On the Other tab, 2 & 1 = 0, so it is
                // skipped. On Completed, 2 & 3 = 2, so it is listed if finished.
                if (mission.CurrentState == state && ((1 + isStory) & checker) != 0)
                {
                    GameObject newMissionButtonObject = Instantiate(missionButtonPrefab);
                    // Passing false to SetParent keeps the prefab's local layout values, so the
                    // button is laid out by the container instead of keeping its world position.
                    newMissionButtonObject.transform.SetParent(missionsContainer.transform, false);
                    GUIMissionButton missionButton = newMissionButtonObject.GetComponent<GUIMissionButton>();
                    if (missionButton != null)
                    {
                        missionButton.Init(mission.Info, missionsToggleGroup, ClickToMissionButton);
                    }
                    missionButtons.Add(missionButton);
                }
            }
            // When no mission matches, nothing is selected and the details panel stays in the
            // cleared state left above.
            SelectFirstMission();
        }

        private void ClearMissionButtons()
        {
            foreach (GUIMissionButton missionButton in missionButtons)
            {
                Destroy(missionButton.gameObject);
            }
            missionButtons.Clear();
        }

        /// <summary>
        /// Resets the details panel to empty: blank description, no reward icons, and hidden reward
        /// and target sections.
        /// </summary>
        public void ClearMissionInfoPanel()
        {
            missionDescriptionText.text = string.Empty;
            foreach (GUIRewardIcon rewardIcon in rewardIcons)
            {
                Destroy(rewardIcon.gameObject);
            }
            rewardIcons.Clear();
            rewardPanel.gameObject.SetActive(false);
            targetContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the panel first so icons from the previously selected mission do not pile up. The
        /// description is then looked up under the key "&lt;tag&gt;.description".
        /// </summary>
        private void ClickToMissionButton(MissionInfo missionInfo)
        {
            Debug.Log($"Click to mission {missionInfo.tag}");
            ClearMissionInfoPanel();
            missionDescriptionText.text = LocalizationService.Instance.GetTextByKey($"{missionInfo.tag}.description");
            // The reward panel is shown only when the mission has at least one reward item.
            rewardPanel.gameObject.SetActive(missionInfo.rewardItems.Length > 0);
            foreach (MissionRewardItem item in missionInfo.rewardItems)
            {
                GameObject itemObject = Instantiate(rewardPrefab);
                itemObject.transform.SetParent(rewardIconsContainer, false);
                GUIRewardIcon rewardIcon = itemObject.GetComponent<GUIRewardIcon>();
                if (rewardIcon != null)
                {
                    // The icon comes from the Item component on the reward's prefab, and the count
                    // is shown beside it.
                    rewardIcon.Init(item.item.GetComponent<Item>().Icon, item.count);
                }
                rewardIcons.Add(rewardIcon);
            }
            // The target section depends on the mission type. FindItem shows the item prefab with
            // a count of 1, Bring shows the item and amount the running mission needs, and every
            // other type hides the section.
            if (missionInfo.type == MissionType.FindItem)
            {
                FindItemMissionInfo findItemMissionInfo = (missionInfo as FindItemMissionInfo);
                targetContainer.gameObject.SetActive(true);
                targetText.text = LocalizationService.Instance.GetTextByKey("missionscreen.target.finditem");
                if (targetIcon != null)
                {                  
                    targetIcon.Init(findItemMissionInfo.itemPrefab.GetComponent<Item>().Icon, 1);
                }
            }
            else if (missionInfo.type == MissionType.Bring)
            {                
                targetContainer.gameObject.SetActive(true);
                targetText.text = LocalizationService.Instance.GetTextByKey("missionscreen.target.bring");
                // Bring data lives on the running mission's helper, not in MissionInfo. That is
                // why the live mission is looked up and its helper read as MissionBring.
                var mission = MissionManager.Instance.FindMission(missionInfo);
                if (mission != null)
                {
                    var missionScene = mission as MissionScene;
                    MissionBring missionBring = missionScene.Helper as MissionBring;
                    if (missionBring != null)
                    {
                        targetIcon.Init(missionBring.NeedItemPrefab.GetComponent<Item>().Icon, missionBring.NeedCountItems);
                    }
                }                
            }
            else
            {
                targetContainer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns on the first button's toggle and fills the details panel for it directly.
        /// </summary>
        private void SelectFirstMission()
        {
            if (missionButtons.Count > 0)
            {
                Toggle firstToggle = missionButtons.First().GetComponent<Toggle>();
                GUIMissionButton missionButton = missionButtons.First();
                MissionInfo missionInfo = missionButton.Info;
                firstToggle.isOn = true;
                ClickToMissionButton(missionInfo);
            }
        }
    }
}
