/*
 * Drives the in-game HUD: stat bars for health, hunger, thirst and temperature, the attack button,
 * interaction buttons, broken-item icons, the minimap, and the sleep and mission buttons.
 * InitPlayerScreen has to run first. It sets each bar's range from the parameter system, registers
 * the screen with the player equipment and flags items that are already broken. After that,
 * UpdateParam pushes new stat values, and the IEquipmentListener callbacks keep the broken-item
 * icon in step with equipment changes. Player actions go out through playerListener, which
 * UpdateListener derives from the base screen's listener; when that listener is absent or is not
 * an IPlayerScreen, every forward is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace OffroadSurvival
{
	public class PlayerScreen : GUIScreen, IEquipmentListener
	{
		[SerializeField]
		private GUIStatBar healthBar;

		[SerializeField]
		private GUIStatBar hungerBar;

		[SerializeField]
		private GUIStatBar thristBar;

		[SerializeField]
		private GUITemperatureBar tempBar;

		[SerializeField]
		private GUIButtonPointer buttonAttack;

		[SerializeField]
		private GUIInteractionPanel interactionPanel;

		[SerializeField]
		private GUIBrokenItemIcon brokenItemIcon;

		[SerializeField]
		private GUIPanelCameraTouch panelCameraTouch;

		[SerializeField]
		private GUIMiniMapPanel minimapPanel;

		[SerializeField]
		private GUIOpenMissionsButton openMissionButton;

		[SerializeField]
		private Button sleepButton;

		[SerializeField]
		private Button cheatButton;

		private PlayerEquipment equipment;

		private IPlayerScreen playerListener;

		private void Start()
		{
			// Forwards both press and release, so the listener can track whether the attack button
			// is being held rather than just seeing clicks.
			buttonAttack.OnDown += delegate(bool isDown)
			{
				if (playerListener != null)
				{
					playerListener.ChangeAttackButton(isDown);
				}
			};
			// The cheat button is visible only when the game manager reports debug mode.
			cheatButton.gameObject.SetActive(GameManager.Instance.IsDebug);
		}

		protected override void UpdateListener()
		{
			if (gameListener != null)
			{
				// The as-cast yields null when the listener doesn't implement IPlayerScreen, which
				// is why every forward below checks for null first.
				playerListener = gameListener as IPlayerScreen;
			}
			else
			{
				playerListener = null;
			}
		}

		public void InitPlayerScreen(ParametersSystem paramSystem, PlayerEquipment equipment, PlayerCameraControl cameraControl)
		{
			Parameter parameter = paramSystem.FindParam(ParameterType.HealthLevel);
			// A bar gets its range only if both its parameter and its serialized reference exist;
			// otherwise that bar is left uninitialised and the others still proceed.
			if (parameter != null && healthBar != null)
			{
				healthBar.InitValues(parameter.Min, parameter.Max);
			}
			parameter = paramSystem.FindParam(ParameterType.HungryLevel);
			if (parameter != null && hungerBar != null)
			{
				hungerBar.InitValues(parameter.Min, parameter.Max);
			}
			parameter = paramSystem.FindParam(ParameterType.ThirstLevel);
			if (parameter != null && thristBar != null)
			{
				thristBar.InitValues(parameter.Min, parameter.Max);
			}
			parameter = paramSystem.FindParam(ParameterType.Temperature);
			if (parameter != null && tempBar != null)
			{
				tempBar.InitValues(parameter.Min, parameter.Max);
			}
			this.equipment = equipment;
			// From here on the equipment can call back into this screen's IEquipmentListener
			// methods.
			equipment.AddEquipmentListener(this);
			panelCameraTouch.Init(cameraControl);
			foreach (EquipmentSocket socket in equipment.Sockets)
			{
				if (socket.CurrentItem != null)
				{
					// Items already equipped at init are flagged broken when their durability is
					// below 1E-05; empty sockets are skipped.
					brokenItemIcon.SetItemState(socket.CurrentItem, socket.CurrentItem.Durability < 1E-05f);
				}
			}
		}

		public void UpdateParam(ParameterType paramType, float level)
		{
			// Parameter types other than these four are ignored, and temperature goes to its bar's
			// own UpdateTemp rather than UpdateProgress.
			switch (paramType)
			{
			case ParameterType.HealthLevel:
				healthBar.UpdateProgress(level);
				break;
			case ParameterType.HungryLevel:
				hungerBar.UpdateProgress(level);
				break;
			case ParameterType.ThirstLevel:
				thristBar.UpdateProgress(level);
				break;
			case ParameterType.Temperature:
				tempBar.UpdateTemp(level);
				break;
			}
		}

		protected override void OnShow()
		{
			minimapPanel.OnShow();
		}

		protected override void OnHide()
		{
			minimapPanel.OnHide();
		}

		public void UpdateInteractions(List<Interaction> interactions)
		{
			interactionPanel.UpdateButtons(interactions);
		}

		public void ClickToInteraction(Interaction interaction, bool additive)
		{
			if (playerListener != null)
			{
				playerListener.ActivateInteraction(interaction, additive);
			}
		}

		public void OpenInventory()
		{
			if (playerListener != null)
			{
				playerListener.OpenInventory();
			}
		}

		public void OpenMissions()
		{
			GUIController.Instance.PushScreen<MissionScreen>(true);
		}

		public void OpenMap()
		{
			GUIController.Instance.PushScreen<LocalMapScreen>(true);
		}

		public void OnBrokenItem(EquipmentItem item)
		{
			brokenItemIcon.SetItemState(item, true);
			// The analytics event carrying the item name is sent only outside debug mode.
			if (!GameManager.Instance.IsDebug)
			{
				Dictionary<string, object> eventData = new Dictionary<string, object>();
				eventData.Add("ItemName", item.Name);
				Analytics.CustomEvent("BrokenItem", eventData);
			}
		}

		public void OnEquipItem(EquipmentItem item)
		{
			// A newly equipped item is flagged broken when its durability is below 1E-06.
			brokenItemIcon.SetItemState(item, item.Durability < 1E-06f);
		}

		public void OnTakeoffItem(EquipmentItem item)
		{
			// Taking an item off always clears its broken flag.
			brokenItemIcon.SetItemState(item, false);
		}

		public void CheatPanelOpen()
		{
			GUIController.Instance.PushScreen<CheatScreen>(true);
		}

		public void OnChangeDurability(EquipmentItem item, float newValue)
		{
		}

		public void SetInHomeState(bool inHome)
		{
			// The button is toggled only when the requested state differs from the current one, so
			// repeated calls with the same value change nothing.
			if (sleepButton.gameObject.activeSelf && !inHome)
			{
				sleepButton.gameObject.SetActive(false);
			}
			else if (!sleepButton.gameObject.activeSelf && inHome)
			{
				sleepButton.gameObject.SetActive(true);
			}
		}

		public void OnSleepClick()
		{
			if (playerListener != null)
			{
				playerListener.Sleep();
			}
		}

		public void OnShopClick()
		{
			// The shop opens only once the shop manager reports it is initialised; until then the
			// click does nothing.
			if (ShopManager.Instance.IsInitialized())
			{
				GUIController.Instance.PushScreen<ShopScreen>(true);
			}
		}

		public void SetMissionButtonState(bool state)
		{
			openMissionButton.IsOn = state;
		}
	}
}
