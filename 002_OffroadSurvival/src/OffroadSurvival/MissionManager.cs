/*
 * Keeps every mission in a dictionary keyed by tag and drives the missions across levels. Init
 * must supply the config before Start, which calls Reload to build the missions and apply saved
 * state from DataManager. Story missions are built first, then the rest, each typed as FindItem,
 * EquipCar or scene. When a level loads, its helpers are attached to scene missions by tag, and
 * one frame later active non-story missions resume and the story chain continues. Activating and
 * finishing go through tag lookups that update the GUI, give rewards, start follow-up missions and
 * notify listeners.
 */
using OffroadSurvival.Config;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OffroadSurvival
{
    // Синглетон, который управляет миссиями и выдает их различным объектам
    public class MissionManager : Singleton<MissionManager>
    {
        private Dictionary<string, Mission> missions = new Dictionary<string, Mission>();

        private AllMissionsConfig missionsConfig;
        private bool startStoryMissions;

        private AudioClip missionCompleteSound;
        private float missionCompleteSoundVolume;

        private int tempStoryIndex = -1;

        public Dictionary<string, Mission>.ValueCollection AllMissions => missions.Values;
        public bool IsStoryActivated => startStoryMissions;

        private List<IMissionEvents> missionEvents = new List<IMissionEvents>();

        /// <summary>
        /// Marks the object to survive scene loads, so mission state lives on across levels.
        /// </summary>
        private void Awake()
        {
            Debug.Log("MissionManager awake");
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            Debug.Log("MissionManager start");
            Reload();
        }

        public void Reload()
        {
            missions.Clear();

            // Сначала создаем сюжетные
            foreach (MissionInfo missionInfo in missionsConfig.storyMissions)
            {
                Mission mission;
                if (missionInfo.type == MissionType.FindItem)
                    mission = new MissionFindItem(missionInfo, true);
                else if (missionInfo.type == MissionType.EquipCar)
                    mission = new MissionEquipCar(missionInfo, true);
                else
                    mission = new MissionScene(missionInfo, true);

                // Dictionary.Add throws on a repeated key, so every tag must be unique across both
                // the story list and the other list.
                missions.Add(missionInfo.tag, mission);
            }

            // Потом все остальные
            foreach (MissionInfo missionInfo in missionsConfig.otherMissions)
            {
                Mission mission;
                if (missionInfo.type == MissionType.FindItem)
                    mission = new MissionFindItem(missionInfo, false);
                else if (missionInfo.type == MissionType.EquipCar)
                    mission = new MissionEquipCar(missionInfo, false);
                else
                    mission = new MissionScene(missionInfo, false);

                missions.Add(missionInfo.tag, mission);
            }

            // Saved state is applied only after all missions exist, so each saved record can find
            // its mission by tag.
            Load(DataManager.Instance.GetCurrentData.missionData);
        }

        // Загружаем состояние миссий из сохранения, если его нет - сохраняем текущие
        private void Load(MissionsData data)
        {
            // With no saved list, the fresh missions are written out as the starting save; saved
            // tags that match no mission are skipped.
            if (data.missions == null)
            {
                DataManager.Instance.UpdateAllMissions(missions.Values);
                return;
            }

            foreach (MissionData missionData in data.missions)
            {
                Mission mission;
                if (missions.TryGetValue(missionData.tag, out mission))
                {
                    mission.LoadFromData(missionData);
                }
            }
        }

        /// <summary>
        /// Stores the config and sound settings; must be called before Start, since Reload reads
        /// missionsConfig.
        /// </summary>
        public void Init(AllMissionsConfig missionsConfig, bool startStoryMissions,
            AudioClip missionCompleteSound, float missionCompleteSoundVolume)
        {
            this.missionsConfig = missionsConfig;
            this.startStoryMissions = startStoryMissions;

            this.missionCompleteSound = missionCompleteSound;
            this.missionCompleteSoundVolume = missionCompleteSoundVolume;
        }

        // Вызывается из Level при запуске нового уровня
        public void OnLevelLoaded(MissionHelper[] helpers)
        {
            // Проходим по всем MissionHelper и вызываем метод, чтобы добавить хелпер к заданиям, найденым по тэгу
            foreach (MissionHelper helper in helpers)
            {
                Mission mission;
                if (missions.TryGetValue(helper.MissionTag, out mission))
                {
                    // Only MissionScene missions take helpers; helpers whose tag is unknown or
                    // belongs to another mission type are ignored.
                    if (mission is MissionScene curMission)
                    {
                        curMission.SetHelper(helper);
                    }
                }
            }

            // Активируем миссии (отложенным способом, чтобы можно было вызвать предварительно метод для загрузки)
            StartCoroutine(ActivateAllMissions());
        }

        private IEnumerator ActivateAllMissions()
        {
            // Waiting one frame lets callers load data after OnLevelLoaded returns and before
            // activation.
            yield return null;
            foreach (Mission mission in missions.Values)
            {
                // Story missions are skipped here because NextStoryMission picks the single story
                // mission to run.
                if (mission.CurrentState == MissionState.Actived && !mission.IsStory)
                {
                    mission.ActivateMission();
                }
            }

            // Если разрешены файловые миссии и включен контроллер
            if (IsStoryActivated)
            {
                NextStoryMission();
            }
        }

        public void OnLevelUnloaded()
        {
            foreach (Mission mission in missions.Values)
            {
                if (mission is MissionScene)
                {
                    ((MissionScene)mission).ClearHelper();
                }
            }
        }

        /// <summary>
        /// Unknown tags do nothing. A found mission is activated, the mission remark is raised, the
        /// mission button is enabled on whichever player screen is showing, and listeners are told.
        /// </summary>
        public void ActivateMission(string missionTag)
        {
            Mission foundMission;

            if (missions.TryGetValue(missionTag, out foundMission))
            {
                foundMission.ActivateMission();
                
                GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.GetMission, -1f);

                PlayerScreen playerScreen = GUIController.Instance.FoundScreen<PlayerScreen>();
                if (playerScreen.IsShowed)
                {
                    playerScreen.SetMissionButtonState(true);
                }

                PlayerCarScreen playerCarScreen = GUIController.Instance.FoundScreen<PlayerCarScreen>();
                if (playerCarScreen.IsShowed)
                {
                    playerCarScreen.SetMissionButtonState(true);
                }

                // Сообщаем слушателям, что миссия активирована
                missionEvents.ForEach(delegate (IMissionEvents curListener)
                {
                    curListener.OnMissionActivated(foundMission.Info);
                });
            }
        }

        /// <summary>
        /// Finishing plays the completion sound and raises the end remark whether or not the
        /// mission succeeded; only success gives the reward.
        /// </summary>
        public void FinishMission(string missionTag, bool isSuccess)
        {
            Mission foundMission;

            if (missions.TryGetValue(missionTag, out foundMission))
            {
                foundMission.FinishMission(isSuccess);

                SoundManager.PlaySound(missionCompleteSound, missionCompleteSoundVolume);

                GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.EndMission, -1f);

                // Если миссия успешно завершена, то выдаем награду
                if (isSuccess)
                {
                    rewardPlayer(foundMission.Info);
                }

                // A story mission moves the story chain on and restarts its reminder; any other
                // mission starts its configured next mission one frame later.
                if(foundMission.IsStory)
                {
                    StopCoroutine("NotifyStoryMission");
                    NextStoryMission();
                }
                else if(foundMission.Info.nextMission != null)
                {
                    StartCoroutine(DefferStartNextMission(foundMission.Info.nextMission.tag));
                }

                // Сообщаем слушателям, что миссия выполнена
                System.Array.ForEach(missionEvents.ToArray(), delegate (IMissionEvents curListener)
                {
                    // Listeners are called over a copy of the list, so one may remove itself while
                    // being notified.
                    curListener.OnMissionFinished(foundMission.Info);
                });
            }
        }

        /// <summary>
        /// Activates the tag one frame after the finish, so it runs after the finished mission's
        /// listeners have been told.
        /// </summary>
        private IEnumerator DefferStartNextMission(string missionTag)
        {
            yield return null;
            ActivateMission(missionTag);
        }


        /// <summary>
        /// Each reward is added by item name with its count; a return of 0 means nothing fit, and
        /// that item is lost with only a warning.
        /// </summary>
        private void rewardPlayer(MissionInfo info)
        {
            PlayerControl player = LevelManager.Instance.CurrentLevel.Player;

            foreach (MissionRewardItem rewardItem in info.rewardItems)
            {
                Item curItem = rewardItem.item.GetComponent<Item>();
                int addCount = player.Inventory.Bag.AddDefaultItem(curItem.Name, rewardItem.count);

                if (addCount == 0)
                {
                    Debug.LogWarning("Inventory is full! Reward lost!");
                }
            }
        }

        public void NextStoryMission()
        {
            StartCoroutine(StartNextStoryMission());
        }

        /// <summary>
        /// Picks the first story mission in config order whose saved record is missing or not
        /// Finished; when all are finished, nothing starts.
        /// </summary>
        private IEnumerator StartNextStoryMission()
        {
            yield return null;
            for (int i = 0; i < missionsConfig.storyMissions.Length; i++)
            {
                string missionTag = missionsConfig.storyMissions[i].tag;
                MissionData missionData = DataManager.Instance.FoundMissionData(missionTag);

                // Если миссия либо не пройдена, либо не начата, активируем ее
                if (missionData == null || missionData.state != MissionState.Finished)
                {
                    // The reminder is started by name, so the name-based StopCoroutine can stop
                    // the earlier one before a new one starts for index i.
                    StopCoroutine("NotifyStoryMission");
                    StartCoroutine("NotifyStoryMission", i);
                    ActivateMission(missionTag);
                    // Only the first story mission also opens the mission screen.
                    if (i==0)
                        GUIController.Instance.PushScreen<MissionScreen>(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Every 5 seconds, raises a story remark for the given mission while it is still active.
        /// It ends when the mission is missing or no longer active, and while the story is off it
        /// keeps waiting without checking.
        /// </summary>
        private IEnumerator NotifyStoryMission(int storyMissionIndex)
        {
            while(true)
            {
                yield return new WaitForSeconds(5f);

                if (IsStoryActivated)
                {
                    string missionTag = missionsConfig.storyMissions[storyMissionIndex].tag;
                    Mission activeMission;
                    if (missions.TryGetValue(missionTag, out activeMission) && activeMission.CurrentState == MissionState.Actived)
                    {
                        LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.Story, -1f, storyMissionIndex);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // Сообщаем, что миссия взята NPC. Этот NPC может не спавниться, когда другие спавнятся, если нет миссии
        public bool AssignMission(string missionTag)
        {
            Mission foundMission;

            // Succeeds only for a known, unassigned mission still in the Disabled state, and marks
            // it as assigned; ReleaseMission clears the mark.
            if (missions.TryGetValue(missionTag, out foundMission))
            {
                // Если уже кем-то взята или миссия не ожидает выполнения
                if (foundMission.AssignedNpc || foundMission.CurrentState != MissionState.Disabled)
                    return false;

                foundMission.AssignedNpc = true;
                return true;
            }

            return false;
        }

        // Освобождаем миссию, чтобы она могла быть взята другим NPC
        public void ReleaseMission(string missionTag)
        {
            Mission foundMission;

            if (missions.TryGetValue(missionTag, out foundMission))
            {
                foundMission.AssignedNpc = false;
            }
        }

        // Запросить вывести случайную миссию. Если их нет, возвращает null. NPC возьмет эту миссию.
        public MissionInfo AssignRandomMission()
        {
            // Candidates are non-story, non-partial, unassigned and Disabled; the chosen one is
            // marked as assigned before its info is returned.
            Mission[] missionsToConsider = this.missions.Values.Where(mission => !mission.AssignedNpc && !mission.IsStory 
            && mission.CurrentState == MissionState.Disabled && !mission.Info.partialMission).ToArray();

            if (missionsToConsider.Length == 0)
            {
                return null;
            }

            // The int overload excludes the upper bound, so with 3 candidates the index is 0, 1 or
            // 2.
            int randomIndex = Random.Range(0, missionsToConsider.Length);

            // Помечаем миссию занятой
            missionsToConsider[randomIndex].AssignedNpc = true;

            return missionsToConsider[randomIndex].Info;
        }

        // Добавляем слушателя миссий
        public void AddMissionEventListener(IMissionEvents missionListener)
        {
            // A listener is added at most once; removing one that isn't present does nothing.
            if (!missionEvents.Contains(missionListener))
            {
                missionEvents.Add(missionListener);
            }
        }

        // Удаляем слушателя миссий
        public void RemoveMissionEventListener(IMissionEvents missionListener)
        {
            missionEvents.Remove(missionListener);
        }

        // Находим миссию
        public Mission FindMission(MissionInfo info)
        {
            Mission mission;
            // Looks up by the info's tag, so any info with a matching tag finds the mission;
            // returns null otherwise.
            if (missions.TryGetValue(info.tag, out mission))
            {
                return mission;
            }
            return null;
        }
    }
}
