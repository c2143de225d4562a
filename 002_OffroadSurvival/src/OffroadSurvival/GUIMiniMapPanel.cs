/*
 * Keeps a minimap under a mask centred on the player, and draws markers for the player, the base
 * and the parked car, plus circles for the zones of active missions. Each frame, Update converts
 * world positions to minimap texture pixels through ConvertPosToMap and moves the map image.
 * UpdateMapMarkers rebuilds the zone circles when the panel is enabled and when MissionManager
 * reports that a mission was activated or finished. It also sets additionalMarkersAreShown, which
 * Update reads to decide whether the house and car markers are visible.
 */
using OffroadSurvival.Config;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
	public class GUIMiniMapPanel : MonoBehaviour, IMissionEvents
	{
		[SerializeField]
		private Image minimapImage;
		[SerializeField]
		private Image maskImage;
		[SerializeField]
		private Image playerToken;
		[SerializeField]
		private Image playerMarker;
		[SerializeField]
		private Image houseMarker;
		[SerializeField]
		private Image carMarker;
		[SerializeField]
		private GameObject questZonePrefab;
		[SerializeField]
		private string playerBaseTag;
		/// <summary>
		/// Zone circles created by the last UpdateMapMarkers call; each one is destroyed on the
		/// next rebuild.
		/// </summary>
		private List<GameObject> mapMarkers = new List<GameObject>();
		private Vector2 housePos;
		private bool additionalMarkersAreShown;

		private void Start()
		{
			MissionManager.Instance.AddMissionEventListener(this);
		}
		private void OnDestroy()
		{
			// Removes the listener only while MissionManager is still awake, so Instance is not
			// accessed when the manager is not awake.
			if (MissionManager.IsAwake)
				MissionManager.Instance.RemoveMissionEventListener(this);
		}

		private void OnEnable()
		{
			// The rebuild is scheduled 0.1 s later and found by its name as a string, so renaming
			// UpdateMapMarkers breaks this call without a compile error.
			Invoke("UpdateMapMarkers", 0.1f);
		}

		private void Update()
		{
			Vector2 pos = ConvertPosToMap(LevelManager.Instance.CurrentLevel.PlayerTransform.position);
			// Clamps the view centre so the mask never shows past the texture edge, e.g. with a
			// 1024-px texture and a 256-px mask, x is kept in the range 128 to 896, and a player
			// at x 50 gives 128.
			Vector2 mapPos = new Vector2()
			{
				x = Mathf.Max((this.maskImage.rectTransform.rect.width / 2f), pos.x),
				y = Mathf.Max((this.maskImage.rectTransform.rect.height / 2f), pos.y)
			};
			mapPos.x = Mathf.Min((this.minimapImage.mainTexture.width - this.maskImage.rectTransform.rect.width / 2f), mapPos.x);
			mapPos.y = Mathf.Min((this.minimapImage.mainTexture.height - this.maskImage.rectTransform.rect.height / 2f), mapPos.y);
			// Moves the map opposite to the clamped point, so that point lies at the centre of the
			// mask.
			minimapImage.rectTransform.localPosition = -mapPos;

			float playerYAngle = LevelManager.Instance.CurrentLevel.PlayerTransform.eulerAngles.y;
			// A null Car means the player is on foot, so the parked garage car gets a marker;
			// while driving, the player marker already shows where the car is.
			if (LevelManager.Instance.CurrentLevel.Player.Car == null)
			{
				carMarker.gameObject.SetActive(additionalMarkersAreShown);
				var carPos = ConvertPosToMap(LevelManager.Instance.CurrentLevel.Garage.CurrentCar.transform.position);
				carMarker.rectTransform.localPosition = carPos;
			}
			else
			{
				carMarker.gameObject.SetActive(false);
			}

			houseMarker.gameObject.SetActive(additionalMarkersAreShown);

			playerMarker.rectTransform.localPosition = pos;
			// Negates the world yaw because a positive Euler y turns clockwise seen from above,
			// while a positive UI z rotation turns counter-clockwise.
			playerMarker.rectTransform.rotation = Quaternion.AngleAxis(-playerYAngle, Vector3.forward);
			playerToken.rectTransform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
		}

		private Vector2 ConvertPosToMap(Vector3 worldPos)
		{
			// Projects the point through the minimap camera and crops the screen to a centred
			// square, e.g. at 1920x1080 an x of 960 becomes 960-420=540, and 540/1080 of a 1024-px
			// texture gives 512.
			Vector3 screenSpace = GUIController.Instance.MinimapCamera.WorldToScreenPoint(worldPos);
			int relSide = Screen.width;
			if (Screen.width > Screen.height)
			{
				relSide = Screen.height;
				screenSpace.x -= (Screen.width - Screen.height) / 2f;
			}
			else
			{
				relSide = Screen.width;
				screenSpace.y -= (Screen.height - Screen.width) / 2f;
			}
			screenSpace.x = (screenSpace.x / relSide) * minimapImage.mainTexture.width;
			screenSpace.y = (screenSpace.y / relSide) * minimapImage.mainTexture.height;
			// The z value from the screen projection is dropped when the point is converted to a
			// Vector2.
			return screenSpace;
		}

		public void OnShow()
		{
		}

		public void OnHide()
		{
		}

		public void UpdateMapMarkers()
		{
			// Clears the previous zone circles before new ones are created, so circles are not
			// duplicated.
			foreach (GameObject obj in mapMarkers)
			{
				Destroy(obj);
			}
			mapMarkers.Clear();
			int idx = -1;
			int lastActiveIndex = -1;
			foreach (Mission mission in MissionManager.Instance.AllMissions)
			{
				idx++;
				
				if (mission.CurrentState == MissionState.Actived)
				{
					lastActiveIndex = idx;
					Vector3 coord;
					float radius;
					if (mission.GetMissionZone(out coord, out radius))
					{
						GameObject zoneObject = Instantiate(questZonePrefab);
						// Passing false parents the circle in the map's local space, so
						// localPosition below is measured in texture pixels.
						zoneObject.transform.SetParent(minimapImage.gameObject.transform, false);
						Vector2 cent = ConvertPosToMap(coord);

						// Turns the world radius into a map radius by shifting the centre by
						// radius along world x and measuring the map distance between the two
						// converted points.
						coord.x += radius;
						Vector2 edge = ConvertPosToMap(coord);
						float zoneRad = (cent - edge).magnitude;
						RectTransform zoneRect = zoneObject.GetComponent<RectTransform>();
						zoneRect.localPosition = cent;
						// sizeDelta takes a diameter, hence twice the map radius.
						zoneRect.sizeDelta = new Vector2() { x = zoneRad * 2f, y = zoneRad * 2f };
						mapMarkers.Add(zoneObject);
					}
				}
			}
			// lastActiveIndex holds the index of the last active mission in the list; -1
			// means none is active.
			additionalMarkersAreShown = lastActiveIndex > 3 || lastActiveIndex == -1;

			// The base marker is positioned on every rebuild, even when Update keeps it hidden.
			Vector2 playerBase = ConvertPosToMap(LevelManager.Instance.CurrentLevel.GetMapPointLocation(playerBaseTag));
			houseMarker.rectTransform.localPosition = playerBase;
		}

		public void OnMissionActivated(MissionInfo info)
		{
			UpdateMapMarkers();
		}

		public void OnMissionFinished(MissionInfo info)
		{
			UpdateMapMarkers();
		}
	}

}
