/*
 * Debug panel that changes live game state. It locks or unlocks the player's health and
 * temperature, heals the player, teleports the player and the car, refits the car with every
 * configured mod, switches remark flags and runs a mission cheat. Start finds a giver named
 * CheatTraderQuestGiver and every bring mission under an OtherMissions parent, and it keeps each
 * mission's original QuestNPC in a parallel list. SetPlayerParams must run before the player
 * handlers, because they read playerParam. The mission cheat hides all normal givers, sends bring
 * missions to the cheat giver and builds one selectable row per mission chain; turning it off
 * restores both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using OffroadSurvival.Config;

namespace OffroadSurvival
{
    public class CheatScreen : GUIScreen
    {
        [SerializeField]
        private Toggle immortalToggle;
        [SerializeField]
        private Toggle dontFreezeToggle;
        [SerializeField]
        private AllItemsConfig allItemsConfig;
        private ParametersSystem playerParam;

        [Header("Remarks Cheat Panel")]
        [SerializeField]
        private GameObject cheatRemarksPanel;
        [SerializeField]
        private RemarksConfig remarksConfig;
        [SerializeField]
        private GameObject remarkElementPrefab;
        [SerializeField]
        private Transform remarkElementsContainer;
        /// <summary>
        /// One entry per spawned remark row; SetAllRemarks works through these entries.
        /// </summary>
        private List<GUICheatRemark> guiCheatRemarks = new List<GUICheatRemark>();

        [Header("Mission Cheat Panel")]
        [SerializeField]
        private GameObject cheatMissionPanel;
        [SerializeField]
        private Toggle cheatMissionToggle;
        [SerializeField]
        private List<MissionInfo> missionInfos;
        [SerializeField]
        private ToggleGroup missionElementToggleGroup;
        [SerializeField]
        private GameObject missionElementPrefab;
        [SerializeField]
        private Transform missionElementsContainer;
        private List<GUICheatMission> guiCheatMissions = new List<GUICheatMission>();
        private MissionGiver cheatMissionGiver;
        /// <summary>
        /// bringMissions and bringMissionTakers are parallel lists: index i holds a bring mission
        /// and its original QuestNPC, which TurnMissionCheat uses to restore it.
        /// </summary>
        private List<MissionBring> bringMissions = new List<MissionBring>();
        private List<MissionGiver> bringMissionTakers = new List<MissionGiver>();

        private void Start()
        {
            // The lookup is by object name; if no giver matches, cheatMissionGiver stays null.
            cheatMissionGiver = LevelManager.Instance.CurrentLevel.MissionGivers.Find(x => x.name == "CheatTraderQuestGiver");

            // Only missions whose parent object is named OtherMissions are considered, and any
            // that have no MissionBring component are dropped.
            var missions = System.Array.FindAll(LevelManager.Instance.CurrentLevel.LevelMissions, x => x.transform.parent.name == "OtherMissions");
            foreach (var mission in missions)
            {
                var bringMission = mission.GetComponent<MissionBring>();
                if (bringMission)
                    bringMissions.Add(bringMission);
            }
            foreach (var bringMission in bringMissions)
            {
                bringMissionTakers.Add(bringMission.QuestNPC);
            }
        }

        public void SetPlayerParams(ParametersSystem playerParams)
        {
            playerParam = playerParams;
            var healthParam = playerParam.FindParam(ParameterType.HealthLevel);
            // The toggles are set from the current flags so they show what is already locked; the
            // temperature toggle stays off when the player has no temperature parameter.
            immortalToggle.isOn = healthParam.UnchangedFlag;
            var temperatureParam = playerParam.FindParam(ParameterType.Temperature);
            dontFreezeToggle.isOn = temperatureParam != null && temperatureParam.UnchangedFlag;
        }

        public void OnImmortalClick(bool value)
        {
            var healthParam = playerParam.FindParam(ParameterType.HealthLevel);
            healthParam.UnchangedFlag = value;
        }

        public void OnDontFreezeClick(bool value)
        {
            var temperatureParam = playerParam.FindParam(ParameterType.Temperature);
            temperatureParam.UnchangedFlag = value;
        }

        public void FullLife()
        {
            var healthParam = playerParam.FindParam(ParameterType.HealthLevel);
            healthParam.Current = healthParam.Max;
        }

        public void TeleportToBase()
        {
            var baseSpawn = LevelManager.Instance.CurrentLevel.MainBaseSpawn.transform.position;
            LevelManager.Instance.CurrentLevel.Player.transform.position = baseSpawn;
            // The player is moved to the main base spawn point, while the car is respawned through
            // the garage instead of being moved.
            LevelManager.Instance.CurrentLevel.Garage.RespawnCar();
        }

        public void TeleportTo(string pointName)
        {
            // pointName must match an active scene object, because GameObject.Find only returns
            // active ones; the car is placed 2 units along +x from the point and turned to yaw 90.
            var pointPos = GameObject.Find(pointName).transform.position;
            LevelManager.Instance.CurrentLevel.Player.transform.position = pointPos;
            LevelManager.Instance.CurrentLevel.Garage.CurrentCar.transform.position = pointPos + Vector3.right * 2;
            LevelManager.Instance.CurrentLevel.Garage.CurrentCar.transform.rotation = Quaternion.Euler(0, 90, 0);
        }

        public void EquipCar()
        {
            CarModSystem carModSystem = LevelManager.Instance.CurrentLevel.Garage.CurrentCar.CarModSystem;
            // Each fitted mod is first taken off with a null container and collected, and
            // afterwards each collected mod is removed once from the virtual equipment container.
            var removeItems = new List<Item>();
            foreach (var socket in carModSystem.Sockets)
            {
                if (socket.CurrentItem != null)
                {
                    removeItems.Add(socket.CurrentItem);
                    carModSystem.TakeOff(socket.CurrentItem, null);
                }
            }
            foreach (var removeItem in removeItems)
                carModSystem.VirtualEquipmentContainer.RemoveCustomItem(removeItem, 1);

            // One copy of each car mod in allItemsConfig is then instantiated, added once to the
            // virtual container and equipped.
            foreach (var carMod in allItemsConfig.carModItems.items)
            {
                var itemObject = Instantiate(carMod.itemPrefab);
                itemObject.transform.localPosition = Vector3.zero;
                Item item = itemObject.GetComponent<Item>();
                carModSystem.VirtualEquipmentContainer.AddCustomItem(item, 1);
                carModSystem.Equip(item as CarModItem, null);
            }
        }

        public void BackButton()
        {
            GUIController.Instance.ShowLastScreen();
        }

        #region REMARKS CHEAT PANEL

        public void ShowRemarksCheatPanel()
        {
            // Rows are spawned only the first time, while the container is still empty; later
            // opens reuse them.
            if (remarkElementsContainer.childCount == 0)
                SpawnRemarkElements();
            cheatRemarksPanel.SetActive(true);
        }

        private void SpawnRemarkElements()
        {
            foreach (var remarkInfo in remarksConfig.remarks)
            {
                var remarkElement = Instantiate(remarkElementPrefab, remarkElementsContainer).GetComponent<GUICheatRemark>();
                remarkElement.RemarkInfo = remarkInfo;
                // Each toggle writes directly into its RemarkInfo.isOn, so the config entry itself
                // changes.
                remarkElement.Toggle.onValueChanged.AddListener(status =>
                {
                    remarkElement.RemarkInfo.isOn = status;
                });
                guiCheatRemarks.Add(remarkElement);
            }
        }

        public void SetAllRemarks(bool isOn)
        {
            foreach (var remarkElement in guiCheatRemarks)
            {
                // Setting Toggle.isOn fires onValueChanged when the value actually changes, so
                // this also updates each RemarkInfo through the listener added in
                // SpawnRemarkElements.
                remarkElement.Toggle.isOn = isOn;
            }
        }

        #endregion

        #region MISSION CHEAT PANEL

        public void ShowMissionCheatPanel()
        {
            // Runtime listeners are cleared first so that opening the panel again does not attach
            // TurnMissionCheat a second time.
            cheatMissionToggle.onValueChanged.RemoveAllListeners();
            cheatMissionToggle.onValueChanged.AddListener(TurnMissionCheat);
            cheatMissionPanel.SetActive(true);
        }

        private void SpawnMissionElements()
        {
            foreach (var missionInfo in missionInfos)
            {
                // A mission that some listed mission names as its nextMission is skipped, so rows
                // exist only for the start of each chain; for example, if A.nextMission is B, only
                // A gets a row.
                if (IsNextMission(missionInfo))
                    continue;
                var missionElement = Instantiate(missionElementPrefab, missionElementsContainer).GetComponent<GUICheatMission>();
                missionElement.MissionInfo = missionInfo;
                missionElement.Toggle.group = missionElementToggleGroup;
                // The row that matches the cheat giver's first current mission is selected before
                // its listener is added, so this selection does not reassign the mission.
                if (cheatMissionGiver.CurMissions.Length > 0 && cheatMissionGiver.CurMissions[0] == missionInfo)
                    missionElement.Toggle.isOn = true;
                missionElement.Toggle.onValueChanged.AddListener(status => {
                    // Only the newly selected row acts, and a row switched off by the toggle group
                    // passes false and is ignored. Selecting a row replaces the giver's missions
                    // with just this one and assigns it again.
                    if (status)
                    {
                        cheatMissionGiver.ReleaseMission();
                        cheatMissionGiver.CurMissions = new MissionInfo[1] { missionInfo };
                        cheatMissionGiver.AssignMission();
                    }
                });
                guiCheatMissions.Add(missionElement);
            }
        }

        private bool IsNextMission(MissionInfo missionInfo)
        {
            return missionInfos.Find(x => x.nextMission == missionInfo);
        }

        public void TurnMissionCheat(bool isOn)
        {
            // The loop also covers the cheat giver, because it comes from the same MissionGivers
            // list; the SetActive at the end decides its final state.
            foreach (var missionGiver in LevelManager.Instance.CurrentLevel.MissionGivers)
            {
                missionGiver.gameObject.SetActive(!isOn);
                if (isOn)
                {
                    missionGiver.ReleaseMission();
                }
                else
                {
                    missionGiver.AssignMission();
                }
            }
            for (var i = 0; i < bringMissions.Count; i++)
            {
                // Uses the parallel lists built in Start: when on, every bring mission reports to
                // the cheat giver; when off, index i gets back its original taker.
                bringMissions[i].QuestNPC = isOn ? cheatMissionGiver : bringMissionTakers[i];
            }

            if (!isOn)
            {
                // Turning the cheat off destroys all rows and clears the list, so the next turn-on
                // builds new rows from the current missions.
                foreach (var missionElement in guiCheatMissions)
                {
                    Destroy(missionElement.gameObject);
                }
                guiCheatMissions.Clear();
                cheatMissionGiver.ReleaseMission();
            }
            else
            {
                SpawnMissionElements();
            }

            // The cheat giver is shown only while the cheat is on, which is the opposite of the
            // normal givers.
            if (cheatMissionGiver)
                cheatMissionGiver.gameObject.SetActive(isOn);
        }

        #endregion
    }
}
