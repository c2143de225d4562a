/*
 * Local map screen. Each time it is shown it sets the localized location title and rebuilds the
 * markers. World positions go through the minimap camera and are scaled onto the map image.
 * Markers cover the player, the base point found by playerBaseTag, the parked car and the zones of
 * active missions. It also offers a teleport to the main base and a switch to the global map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using VALRABEX.Localization;

namespace OffroadSurvival
{
    public class LocalMapScreen : GUIScreen
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Image mapImage;
        [SerializeField] private Image playerMarker;
        [SerializeField] private Image playerToken;
        [SerializeField] private Image houseMarker;
        [SerializeField] private Image carMarker;
        [SerializeField] private GameObject questZonePrefab;
        [SerializeField] private string playerBaseTag;

        private List<GameObject> questImages = new List<GameObject>();

        public void BackButtonClick()
        {
            GUIController.Instance.ShowLastScreen();
        }

        protected override void OnShow()
        {
            titleText.text = LocalizationService.Instance.GetTextByKey(LevelManager.Instance.CurrentLevel.Config.locationName);
            UpdateMarkers();
        }

        private void UpdateMarkers()
        {
            var playerPos = ConvertPosToMap(LevelManager.Instance.CurrentLevel.PlayerTransform.position);
            playerMarker.gameObject.SetActive(true);
            playerMarker.transform.localPosition = playerPos;
            // The marker turns by the player's yaw, negated about the screen axis, while the token
            // is held at zero rotation so it stays upright.
            var angle = LevelManager.Instance.CurrentLevel.PlayerTransform.eulerAngles.y;
            playerMarker.rectTransform.rotation = Quaternion.AngleAxis(-angle, Vector3.forward);
            playerToken.rectTransform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);

            var housePos = ConvertPosToMap(LevelManager.Instance.CurrentLevel.GetMapPointLocation(playerBaseTag));
            houseMarker.gameObject.SetActive(true);
            houseMarker.rectTransform.localPosition = housePos;

            // The car marker shows only while the player is on foot, at the garage's current car.
            if (LevelManager.Instance.CurrentLevel.Player.Car == null)
            {
                var carPos = ConvertPosToMap(LevelManager.Instance.CurrentLevel.Garage.CurrentCar.transform.position);

                carMarker.gameObject.SetActive(true);
                carMarker.rectTransform.localPosition = carPos;
            }
            else
            {
                carMarker.gameObject.SetActive(false);
            }

            // Zone images from the previous showing are destroyed and the list is emptied, so
            // zones never pile up across showings.
            foreach (var quest in questImages)
            {
                Destroy(quest);
            }
            questImages.Clear();

            foreach(var mission in MissionManager.Instance.AllMissions)
            {
                // Only missions in the Actived state that report a zone get a circle.
                if (mission.CurrentState != MissionState.Actived)
                    continue;

                Vector3 pos;
                float radius;
                if (mission.GetMissionZone(out pos, out radius))
                {
                    var questZone = Instantiate(questZonePrefab);
                    questZone.transform.SetParent(mapImage.gameObject.transform, false);
                    // The world radius is converted by mapping the centre and a point radius units
                    // along world x, then measuring the distance between them. Example: if those
                    // map to (100,50) and (130,50), zoneRadius is 30 and the circle is 60 by 60.
                    var questZonePos = ConvertPosToMap(pos);
                    pos.x += radius;
                    var offset = ConvertPosToMap(pos);
                    float zoneRadius = (questZonePos - offset).magnitude;
                    var rect = questZone.GetComponent<RectTransform>();
                    rect.localPosition = questZonePos;
                    var size = new Vector2();
                    size.x = zoneRadius * 2f;
                    size.y = zoneRadius * 2f;
                    rect.sizeDelta = size;
                    questImages.Add(questZone);
                }
            }


        }

        /// <summary>
        /// The longer screen side is cropped evenly to a centred square of the shorter side, and
        /// that square is then scaled to the map rect. Example: on 1920 by 1080, screen x 960
        /// becomes 960 − 420 = 540, and 540 / 1080 = 0.5 places it half a map width from the
        /// origin.
        /// </summary>
        private Vector2 ConvertPosToMap(Vector3 worldPos)
        {
            var screenPos = GUIController.Instance.MinimapCamera.WorldToScreenPoint(worldPos);
            int smallSide = Screen.width;
            if (Screen.width > Screen.height)
            {
                smallSide = Screen.height;
                screenPos.x -= (Screen.width - Screen.height) / 2f;
            }
            else
            {
                smallSide = Screen.width;
                screenPos.y -= (Screen.height - Screen.width) / 2f;
            }
            screenPos.x = screenPos.x / smallSide * mapImage.rectTransform.rect.width;
            screenPos.y = screenPos.y / smallSide * mapImage.rectTransform.rect.height;

            return screenPos;
        }

        /// <summary>
        /// Moves the player to the main base spawn point and has the garage respawn the car.
        /// </summary>
        public void TeleportToBase()
        {
            var mainBasePos = LevelManager.Instance.CurrentLevel.MainBaseSpawn.transform.position;
            LevelManager.Instance.CurrentLevel.Player.transform.position = mainBasePos;
            LevelManager.Instance.CurrentLevel.Garage.RespawnCar();
        }

        /// <summary>
        /// Pushes the global map screen on top of this one.
        /// </summary>
        public void GlobalMapButtonClick()
        {
            GUIController.Instance.PushScreen<GlobalMapScreen>(true);
        }
    }
}
