/*
 * Describes the save profile as nested serializable classes and keeps one live copy of it in
 * DataManager, which writes it as JSON under persistentDataPath. Game systems call DataManager's
 * Update methods to copy state into the profile. Inventory, equipment, mission list and state,
 * death and tablet changes save at once. Positions, parameters, durability, mission progress and
 * the level list only mark the data dirty, which leads to one save 30 seconds later or on pause or
 * quit. Init fills a name-to-prefab table from the item config so saved items can be recreated by
 * name, and Start either loads the profile or, in debug builds, can clear it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using OffroadSurvival.Config;

namespace OffroadSurvival
{
	/// <summary>
	/// Saved state of the car mod system; isFirstInit starts true and UpdateCarSystem sets it to
	/// false on its first save.
	/// </summary>
	[System.Serializable]
	public class CarModSystemData
	{
		public bool isFirstInit; //singular data, not changed from config after the each save/load by bundle
		public InventoryItemsData carModItemsData; //if null - set it first by config

		public CarModSystemData()
		{
			isFirstInit = true;
		}
	}
	
	[System.Serializable]
	public class EquipmentSocketData
	{
		public EquipmentType type;
		public string itemName; //also for store strong aspects modifiers
	}
	
	[System.Serializable]
	public class EquipmentData
	{
		public InventoryItemsData equipmentsData; //for store inventory cells state/count
		public EquipmentSocketData[] sockets; //for store type/name of equip each socket
	}

	//for future compativility
	[System.Serializable]
	public class ItemModifiersData
	{
		public ParameterType type;
		public ParamModifierType modType;
		public ParamValueLevel level;
		public float value;
	}

	[System.Serializable]
	public class ItemValuesData
	{
		public float durability;
		public ItemModifiersData[] modifiers; //null if no modifiers presented
	}
	
	[System.Serializable]
	public class ItemData
	{
		public string itemType; //for instantiate item before deserialization
		public ItemValuesData values;
	}
	
	[System.Serializable]
	public class ContainerSocketData
	{
		/// <summary>
		/// count is the stack size in the socket, and item holds whatever the item's SaveItemData
		/// writes.
		/// </summary>
		public int count;
		public ItemData item;
	}

	[System.Serializable]
	public class InventoryItemsData
	{
		/// <summary>
		/// Holds only the occupied sockets, packed in order, and is null when the container was
		/// empty at the last save.
		/// </summary>
		public ContainerSocketData[] sockets;
	}

	[System.Serializable]
	public class ParameterData
	{
		public ParameterType type;
		public float current;
	}

	[System.Serializable]
	public class PlayerData
	{
		public ParameterData[] parameters;
		public InventoryItemsData inventoryItems;
		public EquipmentData equipment;
		public Vector3 position;
		public Quaternion rotation;
	}

	[System.Serializable]
	public class PlayerCarData
	{
		public ParameterData[] parameters;
		public InventoryItemsData carrier;
		public CarModSystemData modSystem;
		public Vector3 position;
		public Quaternion rotation;
	}

	[System.Serializable]
	public class MissionData
	{
		public string tag;
		public MissionState state;
		public float progress;
	}

	[System.Serializable]
	public class MissionsData
	{
		public MissionData[] missions;
	}

	[System.Serializable]
    public class LevelData
    {
		public LevelIds id;
		public InventoryItemsData baseStorage;
    }

	[System.Serializable]
    public class GameData
    {
		public string version; // for compability this profile with old profileNames
		public bool isDead;
		public bool gameStarted;
		/// <summary>
		/// Starts at 1 from the constructor; Clear may set it to 0.
		/// </summary>
		public int respawnTabletCount;

		public LevelIds lastLevel;
		public PlayerData playerData;
		public PlayerCarData playerCarData;
		public MissionsData missionData;
		public LevelData[] levelsData;

		public GameData()
		{
			version = "1.0";
			gameStarted = false;
			respawnTabletCount = 1;
			// The sections JsonUtility would create, so a first launch and Clear read them too.
			playerData = new PlayerData { inventoryItems = new InventoryItemsData(), equipment = new EquipmentData { equipmentsData = new InventoryItemsData() } };
			playerCarData = new PlayerCarData { carrier = new InventoryItemsData(), modSystem = new CarModSystemData { carModItemsData = new InventoryItemsData() } };
			missionData = new MissionsData();
		}
    }

    /// <summary>
    /// Singleton kept across scene loads that owns the live GameData and the item prefab lookup.
    /// FilePath is built from the profileName set in Init, so Start loads or clears whichever
    /// profile Init has given by then.
    /// </summary>
    public class DataManager : Singleton<DataManager>
    {
		private string profileName;
		private bool clearProfileOnStart;

		private string FilePath {
			get {
				// For example, profile "player" maps to player.json under persistentDataPath.
				return Path.Combine(Application.persistentDataPath, profileName + ".json" );
			}
		}

		/// <summary>
		/// True while a delayed save is pending; set by SetDataDirty and cleared by DefferSave.
		/// </summary>
		bool dataDirty = false;

		GameData data = new GameData();
		/// <summary>
		/// Maps item name to prefab; filled by Init and used to recreate saved items by name.
		/// </summary>
		Dictionary<string, GameObject> allItemPrefabs = new Dictionary<string, GameObject>();

		AllItemsConfig itemsConfig;

		/// <summary>
		/// The only player parameters that are saved; their order fixes each one's slot in
		/// playerData.parameters.
		/// </summary>
		ParameterType[] playerSaveParams = { ParameterType.HealthLevel, ParameterType.HungryLevel, ParameterType.ThirstLevel, ParameterType.Stamina, ParameterType.Temperature };

		public string IsFirstClear
		{
			// "null" is a sentinel string meaning no Clear has happened since the last reset.
			get { return PlayerPrefs.GetString("isFirstClear", "null"); } //"null" - preset firstly
			set { PlayerPrefs.SetString("isFirstClear", value); }
		}

		public GameData GetCurrentData
		{
			get { return data; }
		}

		void Awake()
		{
			Debug.Log("DataManager awake");
			DontDestroyOnLoad(gameObject);
		}

		// Use this for initialization
		void Start ()
		{
			Debug.Log("DataManager start");
			// This flag can only be true in debug builds; the first-clear marker is reset before
			// Clear, so the cleared profile keeps the starting respawn tablet.
			if( clearProfileOnStart )
			{
				ResetPlayerPrefs();
				Clear();
			}
			else
			{
				Load();
			}
		}

		/// <summary>
		/// Records the profile and rebuilds the prefab dictionary from every item list in the
		/// config. Dictionary.Add throws on a repeated item name, so names must be unique across
		/// all the lists.
		/// </summary>
		public void Init(string profileName, AllItemsConfig itemsConfig, bool clearProfileOnStart)
		{
			this.profileName = profileName;
			this.clearProfileOnStart = clearProfileOnStart;

			// Outside debug builds the profile is never cleared at start.
			if( !Debug.isDebugBuild )
			{
				this.clearProfileOnStart = false;
			}

			allItemPrefabs.Clear();

			AddItemConfigArrayToBase(itemsConfig.consumedItems.items);
			AddItemConfigArrayToBase(itemsConfig.equipmentItems.bodywearItems);
			AddItemConfigArrayToBase(itemsConfig.equipmentItems.capItems);
			AddItemConfigArrayToBase(itemsConfig.equipmentItems.foodwearItems);
			AddItemConfigArrayToBase(itemsConfig.equipmentItems.weaponItems);

			foreach(GameObject prefab in itemsConfig.uniqueItemPrefabs)
			{
				Item item = prefab.GetComponent<Item>();
				allItemPrefabs.Add(item.Name, prefab);
			}
			foreach(CarModItemConfig itemConfig in itemsConfig.carModItems.items)
			{
				Item item = itemConfig.itemPrefab.GetComponent<Item>();
				string itemName = item.Name;
				allItemPrefabs.Add(itemName, itemConfig.itemPrefab); //add for saving/loading purposes
			}

			this.itemsConfig = itemsConfig;

			Debug.Log("Profile path: " + FilePath);
		}
		#region SAVE/LOAD

		/// <summary>
		/// Replaces all data with defaults and saves at once. The first Clear after a reset keeps
		/// the default single respawn tablet; any later Clear sets the count to 0.
		/// </summary>
		public void Clear()
		{
			data = new GameData();
			if( IsFirstClear == "null" )
			{
				IsFirstClear = "true";
			}
			else
			{
				data.respawnTabletCount = 0;
			}

			Save();
		}

		private void Save()
		{
			// Writes compact JSON, overwriting the whole file.
			string dataStr = JsonUtility.ToJson(data, false);
			File.WriteAllText(FilePath, dataStr);
		}

		/// <summary>
		/// Reads the profile if it exists; otherwise it writes the current defaults so the file
		/// exists from then on.
		/// </summary>
		private void Load()
		{
			if (File.Exists(FilePath))
			{
				string dataStr = File.ReadAllText(FilePath);
				data = JsonUtility.FromJson<GameData>(dataStr);
			}
			else
			{
				Debug.Log("File not found exeption, creating a file");
				Save();
			}
		}

		/// <summary>
		/// Batches frequent updates: the first change schedules one save 30 seconds later, and any
		/// change inside that window is written by that same save.
		/// </summary>
		private void SetDataDirty()
		{
			if( !dataDirty )
			{
				dataDirty = true;
				// Invoked by method name, so the string must keep matching DefferSave.
				Invoke("DefferSave", 30f);
			}
		}

		private void DefferSave()
		{
			Save();
			dataDirty = false;
		}

		/// <summary>
		/// Pausing or quitting writes a pending save early instead of waiting for the timer.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
			if( paused && dataDirty ) DefferSave();
		}

		private void OnApplicationQuit()
		{
			if( dataDirty ) DefferSave();
		}

		private void AddItemConfigArrayToBase(ItemConfig[] items)
		{
			foreach(ItemConfig itemConfig in items)
			{
				Item item = itemConfig.itemPrefab.GetComponent<Item>();
				allItemPrefabs.Add(item.Name, itemConfig.itemPrefab); //allItemPrefabs for loading
			}
		}

		public bool IsGameStarted()
		{
			return data.gameStarted;
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing.
		/// </summary>
		public GameObject FoundItemByName(string itemName)
		{
			GameObject result;
			if( allItemPrefabs.TryGetValue(itemName, out result) )
			{
				return result;
			}
			return null;
		}

		public Item FoundItemByNameWithCast(string itemName)
		{
			GameObject result;
			if( allItemPrefabs.TryGetValue(itemName, out result) )
			{
				return result.GetComponent<Item>();
			}
			return null;
		}

		/// <summary>
		/// Linear search that returns the first config with the given type, or null.
		/// </summary>
		public CarModItemConfig FoundCarModConfig(CarModType type)
		{
			foreach(CarModItemConfig carMod in itemsConfig.carModItems.items)
			{
				if( carMod.modType == type )
				{
					return carMod;
				}
			}
			return null;
		}

		/// <summary>
		/// Saves immediately and marks the game as started, which IsGameStarted then reports.
		/// </summary>
		public void UpdateLastLevel(LevelIds newLevelId)
		{
			data.lastLevel = newLevelId;
			data.gameStarted = true;
			Save();
		}

		public void UpdatePlayerParam(ParameterType paramType, float newValue)
		{
			// Parameter types outside playerSaveParams are ignored.
			int paramTypeIndex = System.Array.FindIndex( playerSaveParams,
			delegate( ParameterType param ) {
				return param == paramType;
			} );
			if( paramTypeIndex == -1 ) return;

			// The array is created lazily with one entry per saved type, in playerSaveParams
			// order, so the found index addresses the right slot; for example, Stamina is index 3.
			if( data.playerData.parameters == null || data.playerData.parameters.Length == 0 )
			{
				//initialize
				data.playerData.parameters = new ParameterData[playerSaveParams.Length];
				for(int i = 0; i < playerSaveParams.Length; i++ )
				{
					data.playerData.parameters[i] = new ParameterData();
					data.playerData.parameters[i].type = playerSaveParams[i];
				}
			}
			data.playerData.parameters[paramTypeIndex].current = newValue;
			SetDataDirty();
		}

		/// <summary>
		/// Inventory changes save immediately, unlike position or parameter changes, which go
		/// through SetDataDirty.
		/// </summary>
		public void UpdatePlayerInventory(ItemContainer container)
		{
			UpdateInventoryItems(container, data.playerData.inventoryItems);
			Save();
		}

		public void UpdatePlayerPosition(Transform player)
		{
			data.playerData.position = player.position;
			data.playerData.rotation = player.rotation;
			SetDataDirty();
		}

		public void UpdatePlayerPosition(Vector3 position)
		{
			data.playerData.position = position;
			data.playerData.rotation = Quaternion.identity;
			SetDataDirty();
		}

		public void UpdateCarrier(ItemContainer container)
		{
			UpdateInventoryItems(container, data.playerCarData.carrier);
			Save();
		}

		/// <summary>
		/// Works in two passes: count the occupied sockets, then fill an array of that size. Empty
		/// sockets are dropped and positions are not kept, so [A, empty, B] stores two entries, and
		/// an empty container leaves sockets null.
		/// </summary>
		private void UpdateInventoryItems(ItemContainer container, InventoryItemsData invData)
		{
			invData.sockets = null;

			InventorySocket[] sockets = container.GetSockets();
			int fillSocketsCount = 0;
			foreach(InventorySocket socket in sockets)
			{
				if( socket.CurrentItem != null )
				{
					fillSocketsCount++;
				}
			}

			if( fillSocketsCount > 0 )
			{
				invData.sockets = new ContainerSocketData[fillSocketsCount];

				fillSocketsCount = 0;
				foreach(InventorySocket socket in sockets)
				{
					if( socket.CurrentItem != null )
					{
						ContainerSocketData ctsData = new ContainerSocketData();
						ctsData.item = new ItemData();

						ctsData.count = socket.Count;
						socket.CurrentItem.SaveItemData(ctsData.item);

						invData.sockets[fillSocketsCount] = ctsData;

						fillSocketsCount++;
					}
				}
			}
		}

		public void UpdatePlayerEquipment(PlayerEquipment equipment)
		{
			// Reset so that an empty equipment set saves as null, matching how
			// UpdateInventoryItems handles empty containers.
			data.playerData.equipment.sockets = null; //by default

			// Item values go through the virtual container, while the sockets array below records
			// only the type and name of each occupied socket.
			UpdateInventoryItems(equipment.VirtualEquipmentContainer, data.playerData.equipment.equipmentsData);

			int updatedSocketsCount = 0;
			foreach( EquipmentSocket socket in equipment.Sockets ) 
			{
				if( socket.CurrentItem != null ) 
				{
					updatedSocketsCount++;
				}
			}
			
			if( updatedSocketsCount > 0 )
			{
				data.playerData.equipment.sockets = new EquipmentSocketData[updatedSocketsCount];
				
				updatedSocketsCount = 0;
				foreach( EquipmentSocket socket in equipment.Sockets ) 
				{
					if( socket.CurrentItem != null ) 
					{
						EquipmentSocketData eqData = new EquipmentSocketData();
						eqData.type = socket.equipmentType;
						eqData.itemName = socket.CurrentItem.Name;
						data.playerData.equipment.sockets[updatedSocketsCount++] = eqData;
					}
				}
			}
			Save();
		}

		/// <summary>
		/// Matches saved entries by item name, so every entry with that name gets the new
		/// durability; the file is written later through SetDataDirty.
		/// </summary>
		public void UpdateEquipmentDurability(EquipmentItem item, float newValue)
		{
			string itemType = item.Name;
			foreach( ContainerSocketData socketData in data.playerData.equipment.equipmentsData.sockets )
			{
				if( socketData.item.itemType == itemType )
				{
					socketData.item.values.durability = newValue;
				}
			}
			SetDataDirty();
		}

		/// <summary>
		/// Clears isFirstInit, stores the mod items from the virtual container, then saves.
		/// </summary>
		public void UpdateCarSystem(CarModSystem carSystem)
		{
			data.playerCarData.modSystem.isFirstInit = false;

			int updatedSocketsCount = 0;
			foreach( CarModSocket socket in carSystem.Sockets ) 
			{
				if( socket.CurrentItem != null ) 
				{
					updatedSocketsCount++;
				}
			}

			UpdateInventoryItems(carSystem.VirtualEquipmentContainer, data.playerCarData.modSystem.carModItemsData);
			Save();
		}

		public void UpdateCarModDurability(CarModItem item, float newValue)
		{
			// Nothing to update before any car mod has been saved.
			if( data.playerCarData.modSystem.carModItemsData.sockets == null ) return;

			string itemType = item.Name;
			foreach( ContainerSocketData socketData in data.playerCarData.modSystem.carModItemsData.sockets )
			{
				if( socketData.item.itemType == itemType )
				{
					socketData.item.values.durability = newValue;
				}
			}
			SetDataDirty();
		}

		public void UpdateCarPosition(Transform car)
		{
			data.playerCarData.position = car.position;
			data.playerCarData.rotation = car.rotation;
			SetDataDirty();
		}

		//Playable mission line
		public void UpdateAllMissions(Dictionary<string, Mission>.ValueCollection missions)
		{
			// An empty collection leaves the previously saved missions untouched.
			if( missions.Count == 0 ) return;

			// The array is rebuilt from scratch; each mission writes its own fields through
			// SaveToData after its tag is set.
			data.missionData.missions = new MissionData[missions.Count];

			int i = 0;
			foreach(Mission mission in missions)
			{
				data.missionData.missions[i] = new MissionData();
				data.missionData.missions[i].tag = mission.Info.tag;
				mission.SaveToData(data.missionData.missions[i]);
				i++;
			}
			Save();
		}

		/// <summary>
		/// An unknown tag changes nothing, but the file is still saved.
		/// </summary>
		public void UpdateMissionState(string missionTag, MissionState newState)
		{
			int foundIndex = System.Array.FindIndex( data.missionData.missions,
			delegate( MissionData mission ) {
				return mission.tag == missionTag;
			} );

			if( foundIndex != -1 )
			{
				data.missionData.missions[foundIndex].state = newState;
			}

			Save();
		}

		/// <summary>
		/// Progress changes often, so it is saved through the deferred path rather than
		/// immediately.
		/// </summary>
		public void UpdateMissionProgress(string missionTag, float progress)
		{
			int foundIndex = System.Array.FindIndex( data.missionData.missions,
			delegate( MissionData mission ) {
				return mission.tag == missionTag;
			} );

			if( foundIndex != -1 )
			{
				data.missionData.missions[foundIndex].progress = progress;
			}

			SetDataDirty();
		}

		public MissionData FoundMissionData(string missionTag)
		{
			// missions stays null until UpdateAllMissions has stored any.
			if( data.missionData.missions == null )
			{
				return null; //first start
			}

			int foundIndex = System.Array.FindIndex( data.missionData.missions,
			delegate( MissionData mission ) {
				return mission.tag == missionTag;
			} );

			if( foundIndex != -1 )
			{
				return data.missionData.missions[foundIndex];
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the level list in config order, each level with an empty base storage, so any
		/// base contents stored earlier are replaced.
		/// </summary>
		public void UpdateAllLevels(GlobalMapConfig config)
		{
			if( config.levels.Length == 0 ) return;

			data.levelsData = new LevelData[config.levels.Length];

			for(int i = 0; i < data.levelsData.Length; i++)
			{
				data.levelsData[i] = new LevelData();
				data.levelsData[i].id = config.levels[i].levelId; //for saving
				data.levelsData[i].baseStorage = new InventoryItemsData(); //init baseStorage
			}
			SetDataDirty();
		}

		public LevelData FoundLevelData(LevelIds levelId)
		{
			if( data.levelsData == null )
			{
				return null; //first start
			}

			int foundIndex = System.Array.FindIndex( data.levelsData,
			delegate( LevelData level ) {
				return level.id == levelId;
			} );

			if( foundIndex != -1 )
			{
				return data.levelsData[foundIndex];
			}
			return null;
		}

		public void LoadPlayerPosition(Transform playerTransform)
		{
			// Only the position is restored; the saved rotation is not applied here.
			if( data.playerData == null ) return;

			playerTransform.position = data.playerData.position;
		}

		public void LoadCarPosition(Transform carTransform)
		{
			if( data.playerCarData == null ) return;

			carTransform.position = data.playerCarData.position;
		}

		public void UpdateBaseInventory(ItemContainer container, LevelIds levelId)
		{
			// An unknown level stores nothing, but the file is still saved.
			LevelData levelData = FoundLevelData(levelId);
			if(levelData != null)
			{
				UpdateInventoryItems(container, levelData.baseStorage);
			}

			Save();
		}

		public void ApplyDeathState(bool isDead)
		{
			data.isDead = isDead;
			Save();
		}

		public bool GetDeathState()
		{
			return data.isDead;
		}

		/// <summary>
		/// Replaces the mission data and reloads the mission manager without saving; the file
		/// changes at the next save.
		/// </summary>
		public void DropMissions()
		{
			data.missionData = new MissionsData();
			MissionManager.Instance.Reload();
		}

		public int GetRespawnTabletCount()
		{
			return data.respawnTabletCount;
		}

		public void AddRespawnTablet(int count)
		{
			data.respawnTabletCount += count;
			Save();
		}

		public void RemoveRespawnTablet()
		{
			// Clamped so the count never goes below 0; for example, 0 stays 0.
			data.respawnTabletCount = Mathf.Max(0, data.respawnTabletCount - 1);
			Save();
		}

		public void ResetPlayerPrefs()
		{
			// Makes the next Clear count as the first one.
			IsFirstClear = "null"; //if use isFirstClear in unity editor for clear saves
		}

		#endregion
	}
}
