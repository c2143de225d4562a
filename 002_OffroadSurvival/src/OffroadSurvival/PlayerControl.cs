/*
 * Coordinates the player character by fetching its sibling components and GUI screens in Awake,
 * then wiring screens and listeners and loading saved parameters, inventory and death state in
 * Start. It then routes input, interactions, damage and parameter changes to those components.
 * Parameter changes arrive through OnParamChanged, which saves them, refreshes both player
 * screens, triggers death at zero health and reports low values to analytics. Entering a car
 * disables the on-foot components and swaps screens and camera, and leaving the car reverses this.
 * A non-null carControl is the in-car flag that the zone, pause and resume logic check. Death and
 * Respawn, like pause and resume, toggle the buff container and controls in matching pairs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OffroadSurvival
{
    public class PlayerControl : MonoBehaviour, IParametersListener, IPlayerScreen, IPlayerCarScreen, IDamageReceiver, IGUIGlobalListener, IItemsScreen, IGuiListener
    {
        [SerializeField] private PlayerInventory inventory = default;
        [SerializeField] private WeaponControl weaponControl = default;
        [SerializeField] private GameObject modelParent = default;
        [SerializeField] private Transform headTransform = default;
        [SerializeField] private PlayerZoneDetector zoneDetector = default;
        [SerializeField] private GameObject breath = default;
        /// <summary>
        /// Percentage of maximum health that Sleep restores, so 25 adds a quarter of the health
        /// Max.
        /// </summary>
        [SerializeField] private float sleepHealPercent = default;

        private PlayerMoveControl moveControl;
        private PlayerInputControl inputControl;
        private PlayerAnimationControl animControl;
        private PlayerCameraControl cameraControl;
        private PlayerInteraction playerInteractions;
        private ParametersSystem paramSystem;
        private PlayerSounds sounds;
        private BuffContainer buffContainer;
        private PlayerScreen playerScreen;
        private PlayerCarScreen playerCarScreen;
        private OverlayScreen overlayScreen;
        /// <summary>
        /// Set only while the player is in a car, and null means on foot; UpdateZoneStatus,
        /// OnPausedGame and OnResumeGame use it to pick their branch.
        /// </summary>
        private PlayerCarControl carControl;
        private PlayerRemarks remarks;

        /// <summary>
        /// Mirrors the saved death state; it keeps OnParamChanged from calling Death twice and
        /// makes pause and resume do nothing.
        /// </summary>
        private bool isDead = false;
        private bool inHome = false;
        private bool isHeat = false;

        private BuffWeather weatherBuff;

        /// <summary>
        /// Invoked with this instance on death and on entering a car.
        /// </summary>
        private System.Action<IDamageReceiver> onDamageRecieverDeactivated;

        private List<IPlayerSleepListener> sleepListeners = new List<IPlayerSleepListener>();

        /// <summary>
        /// Parameter types already reported to analytics as low, so each type is reported once per
        /// drop below a quarter of its range.
        /// </summary>
        private HashSet<ParameterType> analyticsTypes = new HashSet<ParameterType>();

        public DamageReceiverTeam Team
        {
            get { return DamageReceiverTeam.Player; }
        }

        /// <summary>
        /// Reports active whenever the player is alive, including while seated in a car.
        /// </summary>
        public bool IsActived
        {
            get { return !isDead; }
        }

        public bool IsHome
        {
            get
            {
                return inHome;
            }
        }

        public bool IsHeat
        {
            get
            {
                return isHeat;
            }
        }

        public Transform TargetTransform
        {
            get { return transform; }
        }

        public System.Action<IDamageReceiver> OnDeactivated
        {
            get { return onDamageRecieverDeactivated; }
            set { onDamageRecieverDeactivated = value; }
        }

        public PlayerInventory Inventory
        {
            get { return inventory; }
        }

        public PlayerCarControl Car
        {
            get { return carControl; }
        }

        public Transform HeadTransform
        {
            get
            {
                return headTransform;
            }
        }

        /// <summary>
        /// Fetches sibling components and GUI screens here; Start uses them, and any screen not yet
        /// registered with GUIController stays null and is skipped there.
        /// </summary>
        private void Awake()
        {
            moveControl = GetComponent<PlayerMoveControl>();
            animControl = GetComponent<PlayerAnimationControl>();
            cameraControl = GetComponent<PlayerCameraControl>();
            inputControl = GetComponent<PlayerInputControl>();
            playerInteractions = GetComponent<PlayerInteraction>();
            paramSystem = GetComponent<ParametersSystem>();
            buffContainer = GetComponent<BuffContainer>();
            remarks = GetComponent<PlayerRemarks>();
            sounds = GetComponent<PlayerSounds>();
            playerScreen = GUIController.Instance.FoundScreen<PlayerScreen>();
            playerCarScreen = GUIController.Instance.FoundScreen<PlayerCarScreen>();
            overlayScreen = GUIController.Instance.FoundScreen<OverlayScreen>();
        }

        private void Start()
        {
            Debug.Log("PlayerControl start");
            // Only the on-foot screen is shown here; the car screen is only initialised, and
            // GetInCar shows it later.
            if (playerScreen != null)
            {
                GUIController.Instance.ShowScreen(playerScreen, false);
                playerScreen.SetGuiListener(this);
                playerScreen.InitPlayerScreen(paramSystem, inventory.Equipment, cameraControl);
                GUIController.Instance.AddGlobalListener(this);
            }

            if (playerCarScreen != null)
            {
                playerCarScreen.InitPlayerParams(paramSystem);
                playerCarScreen.SetGuiListener(this);
            }

            GUIScreen itemScreen = GUIController.Instance.FoundScreen<ItemsScreen>();
            if (itemScreen != null)
            {
                itemScreen.SetGuiListener(this);
            }

            GUIScreen tradeScreen = GUIController.Instance.FoundScreen<TradeScreen>();
            if (tradeScreen != null)
            {
                tradeScreen.SetGuiListener(this);
            }

            GUIScreen questGiverScreen = GUIController.Instance.FoundScreen<QuestGiverScreen>();
            if (questGiverScreen != null)
            {
                questGiverScreen.SetGuiListener(this);
            }

            CheatScreen cheatScreen = GUIController.Instance.FoundScreen<CheatScreen>();
            if (cheatScreen != null)
            {
                cheatScreen.SetPlayerParams(paramSystem);
            }

            GUIController.Instance.ShowScreen<OverlayScreen>(false);
            GUIController.Instance.ShowScreen<OverlayTopScreen>(false);
            // The death state is read before the listener is added and the parameters are reset,
            // so a saved zero health cannot call Death again through OnParamChanged.
            isDead = DataManager.Instance.GetDeathState();
            paramSystem.Load(DataManager.Instance.GetCurrentData.playerData.parameters);
            paramSystem.AddListener(this);
            paramSystem.ResetParams();
            buffContainer.AddBuff(BuffType.Hunger);
            buffContainer.AddBuff(BuffType.Thirst);
            buffContainer.AddBuff(BuffType.Weather);
            // The weather buff is kept so UpdateZoneStatus can pass it the heat state.
            weatherBuff = buffContainer.FoundBuff<BuffWeather>();
            if (inputControl != null)
            {
                inputControl.ResetInput();
            }

            inventory.LoadInventory(DataManager.Instance.GetCurrentData.playerData);
            paramSystem.AddListener(remarks);
            // A dead player is revived on load only while a respawn tablet remains, and Respawn
            // uses one up.
            if (isDead && DataManager.Instance.GetRespawnTabletCount() > 0)
            {
                Respawn();
            }
        }

        /// <summary>
        /// Detaches from the parameter system and the player screen so neither keeps calling into
        /// this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            paramSystem.RemoveListener(this);
            if (playerScreen != null)
                playerScreen.ClearListener();
        }

        /// <summary>
        /// Input is forwarded unchanged to the move component and dropped when no PlayerMoveControl
        /// is attached.
        /// </summary>
        public void UpdateMoveInputs(float moveDirect)
        {
            if (moveControl != null)
            {
                moveControl.UpdateMoveInputs(moveDirect);
            }
        }

        public void UpdateRotateInputs(float rotateFactor)
        {
            if (moveControl != null)
            {
                moveControl.UpdateRotateInputs(rotateFactor);
            }
        }

        /// <summary>
        /// Stops buffs and movement, notifies OnDeactivated and saves the dead state, then shows
        /// the death screen after a delay; reason is passed through to that screen.
        /// </summary>
        private void Death(ChangeReason reason)
        {
            Debug.Log("Player dead!");
            GUIController.UpdateDebugText("Player dead!");
            if (buffContainer != null)
            {
                buffContainer.Actived = false;
            }

            animControl.Death();
            cameraControl.DeathCamera();
            moveControl.DisableControl();
            if (onDamageRecieverDeactivated != null)
            {
                onDamageRecieverDeactivated(this);
            }

            isDead = true;
            DataManager.Instance.ApplyDeathState(isDead);
            sounds.PlayDieSound();
            sounds.StopPlayerSounds();
            StartCoroutine(ShowDeathScreen(reason));
        }

        /// <summary>
        /// Keeps the top overlay non-interactable for 5 seconds, then pushes the death screen set
        /// up with the cause of death.
        /// </summary>
        private System.Collections.IEnumerator ShowDeathScreen(ChangeReason reason)
        {
            GUIController.Instance.FoundScreen<OverlayTopScreen>().InteractableTurnOn(false);
            yield return new WaitForSeconds(5.0f);
            GUIController.Instance.FoundScreen<OverlayTopScreen>().InteractableTurnOn(true);
            DeathScreen deathScreen = GUIController.Instance.FoundScreen<DeathScreen>();
            deathScreen.Init(reason);
            GUIController.Instance.PushScreen(deathScreen, true);
        }

        /// <summary>
        /// Reverses Death by re-enabling buffs and controls and refilling parameters to their Max,
        /// then uses one respawn tablet and saves the alive state.
        /// </summary>
        public void Respawn()
        {
            if (buffContainer != null)
            {
                buffContainer.Actived = true;
            }
            
            animControl.Respawn();
            cameraControl.Respawn();
            moveControl.EnableControl();
            foreach (Parameter parameter in paramSystem.Parameters)
            {
                // Damage and Defense are skipped, so they keep their current values instead of
                // being raised to Max.
                if (parameter.Type != ParameterType.Damage && parameter.Type != ParameterType.Defense)
                {
                    parameter.Current = parameter.Max;
                }
            }

            isDead = false;
            DataManager.Instance.RemoveRespawnTablet();
            DataManager.Instance.ApplyDeathState(isDead);
        }

        /// <summary>
        /// Holds the player in place while attacking; StopAttack only clears the animation state
        /// and does not release this hold.
        /// </summary>
        public void StartAttack()
        {
            moveControl.SetStayState(true);
            animControl.SetAttackState(true);
        }

        public void StopAttack()
        {
            animControl.SetAttackState(false);
        }

        /// <summary>
        /// Resolves one swing: it damages the weapon's top victim with the parameter system's
        /// damage value and wears equipment, or plays a miss sound when nothing is in reach.
        /// </summary>
        public void AttackEvent()
        {
            Debug.Log("Attack event!");
            if (weaponControl.TopVictim != null)
            {
                float damageValue = paramSystem.GetDamage();
                weaponControl.TopVictim.ReceiveDamage(damageValue);
                inventory.Equipment.ApplyDamageToEquipment(false, true);
                sounds.PlayAttackSound();
            }
            else
            {
                sounds.PlayMissSound();
            }
        }

        /// <summary>
        /// Switches camera and screens to the car, hides the player and disables the on-foot
        /// components, then invokes OnDeactivated with this player.
        /// </summary>
        private void GetInCar(PlayerCarControl carControl)
        {
            this.carControl = carControl;
            cameraControl.ApplyCarCamera(carControl.transform);
            this.carControl.StartEngine();
            this.carControl.ShowDriver(true);
            this.carControl.PlayerInCar = true;
            GUIController.Instance.HideScreen<PlayerScreen>();
            GUIController.Instance.ShowScreen<PlayerCarScreen>(false);
            DisablePlayerComponent();
            if (onDamageRecieverDeactivated != null)
            {
                onDamageRecieverDeactivated(this);
            }

            sounds.PlayCarDoor();
            // Analytics events are skipped in debug builds, here and in every other analytics call
            // in this class.
            if (!GameManager.Instance.IsDebug)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("GoInCar");
            }
        }

        /// <summary>
        /// Components are re-enabled before the transform moves to the car's spawn point;
        /// carControl is cleared last because the earlier steps still read it.
        /// </summary>
        private void GetOutCar()
        {
            carControl.StopEngine();
            carControl.ShowDriver(false);
            carControl.PlayerInCar = false;
            
            EnablePlayerComponent();
            Vector3 spawnPoint = carControl.GetPlayerSpawnPoint();
            transform.position = spawnPoint;
            cameraControl.ApplyPlayerCamera();
            GUIController.Instance.HideScreen<PlayerCarScreen>();
            GUIController.Instance.ShowScreen<PlayerScreen>(false);
            carControl = null;
            sounds.PlayCarDoor();
            if (!GameManager.Instance.IsDebug)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("GoOutCar");
            }
        }

        /// <summary>
        /// Input is reset before it is disabled, so no held axis or attack state carries into the
        /// car.
        /// </summary>
        private void DisablePlayerComponent()
        {
            inputControl.ResetInput();
            inputControl.enabled = false;
            moveControl.DisableControl();
            animControl.enabled = false;
            cameraControl.enabled = false;
            modelParent.SetActive(false);
            // Every capsule collider on this object is switched off while the model is hidden, and
            // EnablePlayerComponent switches them all back on.
            foreach (CapsuleCollider collider in GetComponents<CapsuleCollider>())
            {
                collider.enabled = false;
            }
        }

        private void EnablePlayerComponent()
        {
            inputControl.enabled = true;
            moveControl.EnableControl();
            animControl.Respawn();
            animControl.enabled = true;
            cameraControl.enabled = true;
            modelParent.SetActive(true);
            foreach (CapsuleCollider collider in GetComponents<CapsuleCollider>())
            {
                collider.enabled = true;
            }
        }
        
        /// <summary>
        /// Opens the items screen with the player's bag paired with the container being looted.
        /// </summary>
        private void ContainerInteract(InteractionContainer curInteract)
        {
            ItemsScreen itemsScreen = GUIController.Instance.FoundScreen<ItemsScreen>();
            itemsScreen.Init(inventory.Bag, curInteract.interactContainer);
            GUIController.Instance.PushScreen(itemsScreen, true);
        }

        /// <summary>
        /// Opens the garage screen only when a car is parked there; the inventory, not this object,
        /// is set as that screen's listener.
        /// </summary>
        private void GarageInteract(InteractionGarage curInteract)
        {
            PlayerCarControl carControl = curInteract.garage.CurrentCar;
            if (carControl != null)
            {
                GarageScreen guiScreen = GUIController.Instance.FoundScreen<GarageScreen>();
                guiScreen.Init(inventory.Bag, carControl.CarModSystem, carControl.ParamSystem);
                GUIController.Instance.PushScreen(guiScreen, true);
                if (guiScreen != null)
                {
                    guiScreen.SetGuiListener(inventory);
                }
            }
        }

        private void MissionGiverInteract(InteractionMissionGiver curInteract)
        {
            if (curInteract != null)
            {
                QuestGiverScreen guiScreen = GUIController.Instance.FoundScreen<QuestGiverScreen>();
                guiScreen.Init(curInteract.npcZone);
                GUIController.Instance.PushScreen(guiScreen, true);
            }
        }

        private void TraderInteraction(InteractionTrader curInteract)
        {
            if (curInteract != null)
            {
                TradeScreen guiScreen = GUIController.Instance.FoundScreen<TradeScreen>();
                guiScreen.Init(inventory.Bag, curInteract.tradeZone.CurrentTrader);
                GUIController.Instance.PushScreen(guiScreen, true);
            }
        }

        /// <summary>
        /// Shows a remark event on the overlay screen, and does nothing when no PlayerRemarks
        /// component was found; UpdateZoneStatus passes -1 as the value.
        /// </summary>
        public void RaisePlayerEvent(RemarkEvents remarkEvent, float value, int overrideTextIndex = -1)
        {
            if (remarks != null)
            {
                GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(remarkEvent, value, overrideTextIndex);
            }
        }

        /// <summary>
        /// Compares the new zone flags with the stored ones to detect transitions, so remarks,
        /// music and the heat sound change only on entry or exit and only on foot. The stored
        /// flags, camera, screen state, weather buff and breath effect are updated in every case,
        /// including inside a car.
        /// </summary>
        public void UpdateZoneStatus(bool isHome, bool isHeat)
        {
            if (carControl == null)
            {
                if (isHome && !this.inHome)
                {
                    LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.Indoor, -1f);
                    LevelManager.Instance.CurrentLevel.SetBackMusicInHome(isHome);
                }
                else if (!isHome && this.inHome)
                {
                    LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.Outdoor, -1f);
                    LevelManager.Instance.CurrentLevel.SetBackMusicInHome(isHome);
                }

                // Heat transitions are ignored indoors: for example, entering heat and home at
                // once raises Indoor but not InHeat, and the heat sound stays as it was.
                if (isHeat && !this.isHeat && !isHome)
                {
                    LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.InHeat, -1f);
                    sounds.SetHeatSoundState(true);
                }
                else if (!isHeat && this.isHeat && !isHome)
                {
                    LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.OutHeat, -1f);
                    sounds.SetHeatSoundState(false);
                }
            }

            inHome = isHome;
            this.isHeat = isHeat;
            if (cameraControl != null)
            {
                cameraControl.ApplyCameraInHome(inHome);
            }

            if (playerScreen != null)
            {
                playerScreen.SetInHomeState(inHome);
            }

            if (weatherBuff != null)
            {
                weatherBuff.SetHeatState(isHeat);
            }
            // The breath effect shows only outdoors.
            if (breath != null)
            {
                breath.SetActive(!inHome);
            }
        }

        /// <summary>
        /// Both ad callbacks unsubscribe both handlers, so one ad outcome leaves no subscription
        /// behind for the next ad; only a completed ad teleports to base.
        /// </summary>
        private void RespawnWithAdsCompleted()
        {
            LevelManager.Instance.CurrentLevel.TeleportToBase();
            MIBEVO_Show.IncentivizedComplited -= RespawnWithAdsCompleted;
            MIBEVO_Show.IncentivizedIncomplited -= RespawnWithAdsIncompleted;
        }

        private void RespawnWithAdsIncompleted()
        {
            MIBEVO_Show.IncentivizedComplited -= RespawnWithAdsCompleted;
            MIBEVO_Show.IncentivizedIncomplited -= RespawnWithAdsIncompleted;
        }

        /// <summary>
        /// Saves each change and mirrors it to both player screens before the death and analytics
        /// checks run.
        /// </summary>
        public void OnParamChanged(ParameterType type, float oldValue, float newValue, ChangeReason reason)
        {
            DataManager.Instance.UpdatePlayerParam(type, newValue);

            if (playerScreen != null)
            {
                playerScreen.UpdateParam(type, newValue);
            }

            if (playerCarScreen != null)
            {
                playerCarScreen.UpdatePlayerParam(type, newValue);
            }
            if (type == ParameterType.Temperature && overlayScreen != null && sounds != null)
            {
                overlayScreen.PlayerChangeTemperature(newValue);
                sounds.PlayerChangeTemperature(newValue);
            }

            // Health at or below 0.000001 counts as dead; the isDead guard stops later changes
            // made while dead from calling Death again.
            if (type == ParameterType.HealthLevel && newValue <= 0.000001f && !isDead)
            {
                Death(reason);
            }

            // Only these five survival parameters are tracked for low-value analytics.
            if (type == ParameterType.HungryLevel || type == ParameterType.ThirstLevel || type == ParameterType.Stamina || type == ParameterType.HealthLevel || type == ParameterType.Temperature)
            {
                Parameter param = paramSystem.FindParam(type);

                // Normalised to a 0 to 1 fraction of the range; for example, Min 0, Max 100 and a
                // new value of 20 give 0.2, which is below 0.25 and is reported once.
                float curValue = (newValue - param.Min) / (param.Max - param.Min);

                if (curValue < 0.25f && !analyticsTypes.Contains(type))
                {
                    if (!GameManager.Instance.IsDebug)
                    {
                        UnityEngine.Analytics.Analytics.CustomEvent("LowPlayerParameter", new Dictionary<string, object>()
                        {
                            { "paramName", type.ToString() }
                        });
                    }
                    analyticsTypes.Add(type);
                }
                else if (curValue > 0.25f && analyticsTypes.Contains(type))
                {
                    analyticsTypes.Remove(type);
                }
            }
        }

        /// <summary>
        /// Only logs the new damage value.
        /// </summary>
        public void OnDamageChanged(float oldValue, float newValue)
        {

            Debug.Log("Player control damage changed. Newvalue=" + newValue);
        }

        public void AddSleepListener(IPlayerSleepListener sleepListener)
        {
            sleepListeners.Add(sleepListener);
        }

        public void RemoveSleepListener(IPlayerSleepListener sleepListener)
        {
            sleepListeners.Remove(sleepListener);
        }

        /// <summary>
        /// Does nothing when the top overlay screen is missing; otherwise all the sleep effects run
        /// inside the black-screen callback.
        /// </summary>
        public void Sleep()
        {
            OverlayTopScreen overlay = GUIController.Instance.FoundScreen<OverlayTopScreen>();
            if (overlay != null)
            {
                overlay.ShowBlackScreen(() => 
                {
                    Parameter hungryParameter = paramSystem.FindParam(ParameterType.HungryLevel);
                    Parameter thirstParameter = paramSystem.FindParam(ParameterType.ThirstLevel);
                    Parameter healthParameter = paramSystem.FindParam(ParameterType.HealthLevel);
                    // Sleep heals only when hunger and thirst are both at least 1 and all three
                    // parameters exist.
                    if (healthParameter != null && hungryParameter != null && thirstParameter != null &&
                        hungryParameter.Current >= 1.0f && thirstParameter.Current >= 1.0f)
                    {
                        // For example, a sleepHealPercent of 20 and a health Max of 150 add 30 to
                        // the current health.
                        healthParameter.Current += (healthParameter.Max * (sleepHealPercent / 100.0f));
                    }

                    // Listeners are called on a copy of the list, so a listener may add or remove
                    // listeners during OnSleep.
                    System.Array.ForEach(sleepListeners.ToArray(), x => x.OnSleep());

                    // An ad is shown after every sleep unless ads are disabled.
                    if (!GameManager.Instance.IsAdsDisabled)
                    {
                        MIBEVO_Show.Instance.ShowNow();
                    }
                } );
            }
        }

        /// <summary>
        /// An additive Evacuate request takes priority over the main interaction type and returns
        /// early: with ads enabled the teleport waits for a completed rewarded ad, otherwise it
        /// happens at once.
        /// </summary>
        public void ActivateInteraction(Interaction interaction, bool additive)
        {
            if (additive && interaction.AdditiveInteractionType == InteractionType.Evacuate)
            {
                if(!GameManager.Instance.IsAdsDisabled)
                {
                    MIBEVO_Show.IncentivizedComplited += RespawnWithAdsCompleted;
                    MIBEVO_Show.IncentivizedIncomplited += RespawnWithAdsIncompleted;
                    MIBEVO_Show.Instance.ShowIncentivized();
                }
                else
                {
                    LevelManager.Instance.CurrentLevel.TeleportToBase();
                }
                return;
            }

            // Each remaining type is cast to its matching subclass and handed off;
            // MissionAcceptZone goes straight to its zone's ActivateInteract.
            if (interaction.InteractionType == InteractionType.Pickup)
            {
                ContainerInteract(interaction as InteractionContainer);
            }
            else if (interaction.InteractionType == InteractionType.GetIntoCar)
            {
                InteractionGetIntoCar interactGetIntoCar = interaction as InteractionGetIntoCar;
                GetInCar(interactGetIntoCar.carControl);
            }
            else if (interaction.InteractionType == InteractionType.Garage)
            {
                InteractionGarage interactGarage = interaction as InteractionGarage;
                GarageInteract(interactGarage);
            }
            else if (interaction.InteractionType == InteractionType.MissionGiverZone)
            {
                MissionGiverInteract(interaction as InteractionMissionGiver);
            }
            else if (interaction.InteractionType == InteractionType.MissionAcceptZone)
            {
                InteractionMissionAccept interact = interaction as InteractionMissionAccept;
                if (interact != null)
                {
                    interact.npcZone.ActivateInteract();
                }
            }
            else if (interaction.InteractionType == InteractionType.Trader)
            {
                TraderInteraction(interaction as InteractionTrader);
            }
        }

        public void OpenInventory()
        {
            Inventory.OpenInventory(paramSystem);
        }

        public void GetOutCarClick()
        {
            GetOutCar();
        }
        
        /// <summary>
        /// Raises the damage remark and applies the damage through the parameter system, which can
        /// lead to Death through OnParamChanged, then wears equipment and plays hit feedback.
        /// </summary>
        public void ReceiveDamage(float damageValue)
        {
            GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.Damage, -1f);
            paramSystem.GiveDamage(damageValue);
            inventory.Equipment.ApplyDamageToEquipment(true, false);
            if (overlayScreen != null)
            {
                overlayScreen.PlayerDamage();
            }
            sounds.PlayDamageSound();
        }

        public void PrepareHardBlow()
        {
            
        }

        public void HardBlow(Vector3 direction, float power, ForceMode forceMode)
        {
            
        }

        /// <summary>
        /// In a car only the buffs pause, since DisablePlayerComponent has already turned off the
        /// on-foot components; a dead player is left untouched.
        /// </summary>
        public void OnPausedGame()
        {
            if (isDead)
            {
                return;
            }
            Debug.Log("OnPausedGame");
            if (carControl != null)
            {
                buffContainer.enabled = false;
            }
            else
            {
                inputControl.ResetInput();
                inputControl.enabled = false;
                moveControl.enabled = false;
                animControl.StopAnimations();
                animControl.enabled = false;
                buffContainer.enabled = false;
                cameraControl.enabled = false;
            }
        }

        /// <summary>
        /// Mirrors OnPausedGame, and animations resume only after the animation component is
        /// enabled again.
        /// </summary>
        public void OnResumeGame()
        {
            if (isDead)
            {
                return;
            }
            Debug.Log("OnResumeGame");
            if (carControl != null)
            {
                buffContainer.enabled = true;
            }
            else
            {
                inputControl.enabled = true;
                moveControl.enabled = true;
                animControl.enabled = true;
                buffContainer.enabled = true;
                cameraControl.enabled = true;
                animControl.ResumeAnimations();
            }
        }

        public void ChangeAttackButton(bool isAttack)
        {
            if (inputControl != null)
            {
                inputControl.ChangeAttackButton(isAttack);
            }
        }

        /// <summary>
        /// Interactions are refreshed one frame after a screen closes, through the coroutine below,
        /// and not immediately.
        /// </summary>
        public void OnCloseScreen()
        {
            StartCoroutine(DefferUpdateInteraction());
        }

        private System.Collections.IEnumerator DefferUpdateInteraction()
        {
            yield return null;
            if (playerInteractions != null)
            {
                playerInteractions.UpdateInteraction();
            }
        }

        /// <summary>
        /// Applies each modifier of a consumed item to the matching parameter, skipping types the
        /// player lacks, then removes one unit from the bag; items of other classes are ignored.
        /// </summary>
        public void OnConsumeItemButtonClick(Item item, int socketIndex)
        {
            if (item != null && item.ItemClass == ItemClass.Consumed)
            {
                ConsumedItem consumed = item as ConsumedItem;
                ParamModifier[] changedParams = consumed.ChangedParams;
                foreach (ParamModifier paramModifier in changedParams)
                {
                    Parameter parameter = paramSystem.FindParam(paramModifier.paramType);
                    if (parameter != null)
                    {
                        parameter.Current += paramModifier.paramValue;
                    }
                }

                Inventory.Bag.RemoveCustomItem(item, 1);
            }
        }

        /// <summary>
        /// Removes one unit of the item from the bag, whatever its class.
        /// </summary>
        public void OnDestroyItem(Item item, int socketIndex)
        {
            if (item != null)
            {
                Inventory.Bag.RemoveCustomItem(item, 1);
            }
        }
    }
}
