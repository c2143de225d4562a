/*
 * Ties the player's car to the RCC controller. It loads saved parameters and mods, lets the engine
 * start only with fuel and ready mods, and spends fuel and wears mods each frame while the engine
 * runs. Parameter changes return through OnParamChanged, which updates the car screen, stops or
 * restarts the engine on fuel and retunes the drivetrain on Power. Position, carrier contents and
 * mod state are written to DataManager as they change. Pausing freezes the rigidbody and resuming
 * restores its velocities, while collisions are passed on to the child CarRam.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.AI;
using System.Collections.Generic;
using OffroadSurvival.Config;
using UnityEngine.Analytics;

namespace OffroadSurvival
{
	public class PlayerCarControl : MonoBehaviour , IParametersListener,
		IDamageReceiver, ICarModSystemListener, IContainerListener, IItemsParentObject , IGUIGlobalListener
	{
		[SerializeField]
		private Sprite avatarImage;
		[SerializeField]
		private Transform[] playerSpawnPoints;
		[SerializeField]
		private CarConfig carConfig;
		[SerializeField]
		private GameObject carMarkerEffect;
		[SerializeField]
		private Rigidbody rigidbody;
		/// <summary>
		/// Filled by SetOnPause when pausing and written back on resume.
		/// </summary>
		private Vector3 velocityBeforePause;
		private Vector3 angularVelocityBeforePause;
		[SerializeField]
		private GameObject driverModel;

		private RCC_CarControllerV3 rccCarControl;
		private ParametersSystem paramSystem;
		private CarModSystem carModSystem;

		private Parameter fuelParam;
		private PlayerCarScreen carScreen;

		private ItemContainer carrier;
		private System.Action<IDamageReceiver> onDamageRecieverDeactivated;
		private Vector3 prevSavedPosition;
		/// <summary>
		/// Distance the car must move from prevSavedPosition before Update saves its position
		/// again.
		/// </summary>
		private float positionDeltaForSave = 2.0f;
		private CarRam ram;

		public CarModSystem CarModSystem {
			get {
				return carModSystem;
			}
		}

		public ParametersSystem ParamSystem {
			get {
				return paramSystem;
			}
		}

		public bool IsActived {
			get {
				return rccCarControl.canControl;
			}
		}
		public Transform TargetTransform {
			get {
				return transform;
			}
		}

		public DamageReceiverTeam Team {
			get {
				return DamageReceiverTeam.PlayerCar;
			}
		}

		public System.Action<IDamageReceiver> OnDeactivated {
			get {
				return onDamageRecieverDeactivated;
			}
			set {
				onDamageRecieverDeactivated = value;
			}
		}

		public Sprite AvatarImage {
			get {
				return avatarImage;
			}
		}

		private bool playerInCar;
		public bool PlayerInCar { get => playerInCar; set => playerInCar = value; }
		public ItemContainer Carrier { get => carrier; }

		/// <summary>
		/// Parameter types already reported as low, so the analytics event fires once per drop
		/// below a quarter.
		/// </summary>
		private HashSet<ParameterType> analyticsTypes = new HashSet<ParameterType>();

		private void Awake()
		{
			rccCarControl = GetComponent<RCC_CarControllerV3>();
			// Control stays off until StartEngine finds fuel and ready mods.
			rccCarControl.canControl = false;
			paramSystem = GetComponent<ParametersSystem>();
			carModSystem = GetComponent<CarModSystem>();
			carrier = GetComponentInChildren<ItemContainer>();
			ram = GetComponentInChildren<CarRam>();
		}

		private void Start()
		{
			paramSystem.Load(DataManager.Instance.GetCurrentData.playerCarData.parameters);
			paramSystem.AddListener(this);
			paramSystem.ResetParams();
			fuelParam = paramSystem.FindParam(ParameterType.Fuel);
			prevSavedPosition = transform.position;
			DataManager.Instance.UpdateCarPosition(transform);

			carrier.AddContainerListener(this);
			// On first init the mods take their defaults and are saved; otherwise the carrier and
			// mods come from the save.
			if(DataManager.Instance.GetCurrentData.playerCarData.modSystem.isFirstInit)
			{
				//Приравнивание к дефолт значениям
				carModSystem.InitMods();
				DataManager.Instance.UpdateCarSystem(carModSystem);
			}
			else
			{
				carrier.Load(DataManager.Instance.GetCurrentData.playerCarData.carrier);
				carModSystem.Load(DataManager.Instance.GetCurrentData.playerCarData.modSystem);
			}
			carModSystem.SetModificationListener(this);
			//Восстановление состояния
			rccCarControl.KillOrStartEngine();
			GUIController.Instance.AddGlobalListener(this);
		}

		public void StartEngine()
		{
			carScreen = GUIController.Instance.FoundScreen<PlayerCarScreen>();
			bool isReady = carModSystem.IsModsReady();
			if (carScreen != null)
			{
				// The check-engine light shows whenever the mods are not ready.
				carScreen.UpdateCheckEngineStatus(!isReady);
				carScreen.InitCarScreen(paramSystem);
			}
			// Control is granted only with more than 0.1 fuel and ready mods; otherwise canControl
			// keeps its earlier value.
			if (fuelParam != null && fuelParam.Current > 0.1f && isReady)
			{
				rccCarControl.canControl = true;
				if (!rccCarControl.engineRunning)
					rccCarControl.KillOrStartEngine();
			}
			paramSystem.RaiseChangedEvent();
		}

		public void StopEngine()
		{
			rccCarControl.canControl = false;
			if (rccCarControl.engineRunning)
				rccCarControl.KillOrStartEngine();
		}

		public Vector3 GetPlayerSpawnPoint()
		{
			Vector3 resultPoint;
			if(SimpleCheckForSpawnPoints(out resultPoint))
				return resultPoint;

			// Reached when no spawn point passes the simple check; an empty playerSpawnPoints
			// makes First throw.
			Transform firstSpawnPoint = playerSpawnPoints.First();
			return FoundPlayerSpawnPoint(firstSpawnPoint.position);
		}

		/// <summary>
		/// Простая проверка на вхождение в sphere с редиусом 1м
		/// </summary>
		private bool SimpleCheckForSpawnPoints( out Vector3 spawnPos)
		{
			foreach (Transform point in playerSpawnPoints)
			{
				NavMeshHit hit;
				if (NavMesh.SamplePosition(point.position, out hit, 1.0f, 1))
				{
					// A NavMesh hit more than 10 units above or below the spawn point is rejected.
					if(Mathf.Abs(hit.position.y-point.position.y) < 10.0f )
					{
						spawnPos = hit.position;
						return true;
					}
				}
			}
			spawnPos = Vector3.zero;
			return false;
		}

		private Vector3 FoundPlayerSpawnPoint(Vector3 spawnPoint)
		{
			Vector3 targetPosition = spawnPoint;
			float checkRadius = 5.0f;
			bool foundPoint;

			int defaultAreaMask = 1;
			while (true)
			{
			    NavMeshHit navHit;
				foundPoint = NavMesh.SamplePosition(spawnPoint, out navHit, checkRadius, defaultAreaMask);
		        if (foundPoint)
		        {
					targetPosition = navHit.position;
					break;
				}
				// Radii tried are 5, 7.5 and so on up to 20; if all fail, the input point is
				// returned unchanged.
				checkRadius += 2.5f;
				if (checkRadius > 20.0f)
				{
					Debug.LogWarning("Not found walkable point for spawn player! Chack nav mesh!");
					break;
				}
			}
			return targetPosition;
		}

		private void Update()
		{
			if(rccCarControl.engineRunning && fuelParam != null && fuelParam.Current > 1e-5f)
			{
				// Gas and brake input are added, so braking also burns fuel and wears mods: gas 1
				// at deltaTime 0.02 with consumption 0.5 costs 0.01 fuel.
				float gasInput = rccCarControl.gasInput + rccCarControl.brakeInput;
				fuelParam.Current -= gasInput * Time.deltaTime * carConfig.fuelConsumptionBySec;
				carModSystem.ApplyWear(gasInput * Time.deltaTime * carConfig.modsWearBySec);
			}

			if(Vector3.Distance(prevSavedPosition, transform.position) >= positionDeltaForSave)
			{
				DataManager.Instance.UpdateCarPosition(transform);
				prevSavedPosition = transform.position;
				if(PlayerInCar)
				{
					// The player's saved position is a NavMesh point near a spawn point, not the
					// car's own position.
					DataManager.Instance.UpdatePlayerPosition(GetPlayerSpawnPoint());
				}
			}
		}

		public void OnParamChanged(ParameterType type, float oldValue, float newValue, ChangeReason reason)
		{
			if (carScreen != null)
			{
				carScreen.UpdateCarParam(type, newValue);
			}

			if (type == ParameterType.Fuel)
			{
				// The LowFuel remark is raised on every fuel change, carrying the new value.
				LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.LowFuel, newValue, -1);
				// The engine stops at empty and restarts only above 1.0, so between 1e-5 and 1.0 a
				// stopped engine stays off.
				if (newValue <= 1e-5f && rccCarControl.engineRunning)
				{
					Debug.Log("Fuel lost!");
					rccCarControl.KillOrStartEngine();
				}
				else if (!rccCarControl.engineRunning && newValue > 1.0f && rccCarControl.canControl && carModSystem.IsModsReady())
				{
					Debug.Log("Get fuel! Engine start..");
					rccCarControl.KillOrStartEngine();
				}
			}
			else if (type == ParameterType.Power)
			{
				UpdateCarParamsByPower(newValue);
			}

			if(type == ParameterType.Fuel)
			{
				Parameter param = paramSystem.FindParam(type);
				// Share of the fuel range: min 0, max 100 and new value 20 give 0.2, which sends
				// the event once; exactly 0.25 changes nothing.
				float fuelFraction = (newValue - param.Min) / (param.Max - param.Min);
				if(fuelFraction < 0.25f && !analyticsTypes.Contains(type))
				{
					if(!GameManager.Instance.IsDebug)
						Analytics.CustomEvent("LowPlayerParameter", new Dictionary<string, object> { { "paramName", type.ToString() } });
					analyticsTypes.Add(type);
				}
				else if(fuelFraction > 0.25f && analyticsTypes.Contains(type))
				{
					analyticsTypes.Remove(type);
				}
			}
		}

		private void UpdateCarParamsByPower(float newPower)
		{
			// Each value is linear in power: base 500, koeff 10 and power 20 give 700.
			rccCarControl.engineTorque = carConfig.baseEngineTorque + (newPower * carConfig.koeffPowerEngine);
			rccCarControl.brakeTorque = carConfig.baseBreakTorque + (newPower * carConfig.koeffPowerBreak);
			rccCarControl.maxspeed = carConfig.baseMaxSpeed + (newPower * carConfig.koeffPowerMaxSpeed);
		}

		private void OnCrackMod()
		{
		}

		public void ReceiveDamage(float damageValue)
		{
			// Ram and other damage goes to the mods rather than to a parameter.
			carModSystem.GiveDamage(damageValue);
		}

		public void PrepareHardBlow()
		{

		}

		public void HardBlow(Vector3 direction, float power, ForceMode forceMode)
		{

		}

		#region CarMod

		public void OnEquip(CarModItem item)
		{ }

		public void OnTakeOff(CarModItem item)
		{ }

		public void OnFinishModification()
		{
			DataManager.Instance.UpdateCarSystem(carModSystem);
		}

		public void OnModCracked()
		{
			//Заглушить движок
			if(rccCarControl.engineRunning)
			{
				rccCarControl.KillOrStartEngine();
			}

			if(carScreen != null)
			{
				carScreen.UpdateCheckEngineStatus(true);
			}

			// Analytics are sent only outside debug mode.
			if(!GameManager.Instance.IsDebug)
				Analytics.CustomEvent("BrokenCarMod");
		}

		public void OnChangeDurability(CarModItem item, float newValue)
		{
			DataManager.Instance.UpdateCarModDurability(item, newValue);

			if(item.ModType == CarModType.Body)
			{
				LevelManager.Instance.CurrentPlayer.RaisePlayerEvent(RemarkEvents.LowCarDefense, newValue, -1);
				// A Body mod whose durability drops below 1e-4 reports a broken shield.
				if(newValue < 1e-4f && !GameManager.Instance.IsDebug)
					Analytics.CustomEvent("BrokenCarShield");
			}
		}
		#endregion

		#region Container Members

		void IContainerListener.OnItemRemove(Item item)
		{ }

		void IContainerListener.OnItemAdded(Item item, int count)
		{ }

		void IContainerListener.OnFinishInteraction()
		{
			// The carrier is saved once per interaction, not per item.
			DataManager.Instance.UpdateCarrier(carrier);
		}

		#endregion

		#region IGUIGlobalListener

		public void OnPausedGame()
		{
			SetOnPause(true);
		}

		public void OnResumeGame()
		{
			SetOnPause(false);
		}

		private void SetOnPause(bool isPaused)
		{
			// The kinematic flag marks the paused state, so repeated pause or resume calls do
			// nothing.
			if(rigidbody.isKinematic == isPaused)
				return;

			if(isPaused)
			{
				velocityBeforePause = rigidbody.velocity;
				angularVelocityBeforePause = rigidbody.angularVelocity;
			}
			else
			{
				// Kinematic mode is cleared first: a kinematic body ignores the velocities set.
				rigidbody.isKinematic = false;
				rigidbody.velocity = velocityBeforePause;
				rigidbody.angularVelocity = angularVelocityBeforePause;
			}
			rigidbody.isKinematic = isPaused;
		}

		#endregion

		public void ShowDriver(bool show)
		{
			driverModel.SetActive(show);
		}

		private void OnCollisionEnter(Collision collision)
		{
			if(ram != null)
			{
				// The CarRam is looked up in children during Awake; without one, collisions are
				// ignored.
				ram.OnCollisionEnterCustom(collision);
			}
		}

		public void SetCarMarkerEffectState(bool state)
		{
			if(carMarkerEffect != null)
			{
				carMarkerEffect.SetActive(state);
				// Child particle systems are started or stopped together with the marker object.
				ParticleSystem[] effects = carMarkerEffect.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem ps in effects)
				{
					if(state)
						ps.Play();
					else
						ps.Stop();
				}
			}
		}
	}
}
