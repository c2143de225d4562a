/*
 * Driving heads-up display with bars for car health and fuel and for player health, thirst and
 * hunger. It also has a check-engine icon, a minimap and buttons for missions, map, camera and
 * inventory. Init methods set each bar's range from a ParametersSystem, and Update methods then
 * move the bars to new levels. Getting out of the car and opening the inventory are forwarded to
 * the game listener when it implements IPlayerCarScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using OffroadSurvival.Config;

namespace OffroadSurvival
{
    public class PlayerCarScreen : GUIScreen
    {
        [SerializeField]
        private GUIStatBar                  healthBar;
        [SerializeField]
        private GUIStatBar                  fuelBar;
        [SerializeField]
        private Image                       checkEngineImage;

        [SerializeField]
        private GUIStatBar                  playerHealthBar;
        [SerializeField]
        private GUIStatBar                  hungerBar;
        [SerializeField]
        private GUIStatBar                  thristBar;
        [SerializeField]
        GUIMiniMapPanel     minimapPanel;
        [SerializeField]
        private GUIOpenMissionsButton openMissionButton;
        /// <summary>
        /// Keeps a typed copy of the game listener; it becomes null when the listener is missing or
        /// does not implement IPlayerCarScreen.
        /// </summary>
        protected override void UpdateListener()
        {
            if (gameListener != null)
            {
                playerListener = gameListener as IPlayerCarScreen;
            }
            else
            {
                playerListener = null;
            }
        }


        private IPlayerCarScreen            playerListener;
        /// <summary>
        /// The minimap is shown and hidden together with this screen.
        /// </summary>
        protected override void OnShow()
        {
            minimapPanel.OnShow();
        }
        protected override void OnHide()
        {
            minimapPanel.OnHide();
        }
        /// <summary>
        /// Sets each car bar's range from the matching parameter's Min and Max. A missing parameter
        /// or an unassigned bar is skipped.
        /// </summary>
        public void InitCarScreen(ParametersSystem paramSystem)
        {
            Parameter healthLevel = paramSystem.FindParam(ParameterType.HealthLevel);
            if (healthLevel != null && healthBar != null)
            {
                healthBar.InitValues(healthLevel.Min, healthLevel.Max);
            }
            Parameter fuelLevel = paramSystem.FindParam(ParameterType.Fuel);
            if (fuelLevel != null && fuelBar != null)
            {
                fuelBar.InitValues(fuelLevel.Min, fuelLevel.Max);
            }

        }
        /// <summary>
        /// Same as InitCarScreen for the player's health, thirst and hunger bars.
        /// </summary>
        public void InitPlayerParams(ParametersSystem playerParams)
        {


            Parameter playerHealthLevel = playerParams.FindParam(ParameterType.HealthLevel);
            if (playerHealthLevel != null && playerHealthBar != null)
            {
                playerHealthBar.InitValues(playerHealthLevel.Min, playerHealthLevel.Max);
            }
            Parameter thirstLevel = playerParams.FindParam(ParameterType.ThirstLevel);
            if (thirstLevel != null && thristBar != null)
            {
                thristBar.InitValues(thirstLevel.Min, thirstLevel.Max);
            }
            Parameter hungryLevel = playerParams.FindParam(ParameterType.HungryLevel);
            if (hungryLevel != null && hungerBar != null)
            {
                hungerBar.InitValues(hungryLevel.Min, hungryLevel.Max);
            }
        }

        public void GetOutCarClick()
        {
            if (playerListener != null)
            {
                playerListener.GetOutCarClick();
            }
        }

        /// <summary>
        /// Only health and fuel move car bars; any other parameter type is ignored.
        /// </summary>
        public void UpdateCarParam(ParameterType paramType, float level)
        {
            switch (paramType)
            {
                case ParameterType.HealthLevel:
                    healthBar.UpdateProgress(level);
                    break;
                case ParameterType.Fuel:
                    fuelBar.UpdateProgress(level);
                    break;
            }
        }
        /// <summary>
        /// Only health, thirst and hunger move player bars; any other parameter type is ignored.
        /// </summary>
        public void UpdatePlayerParam(ParameterType paramType, float level)
        {
            switch (paramType)
            {
                case ParameterType.HealthLevel:
                    playerHealthBar.UpdateProgress(level);
                    break;
                case ParameterType.ThirstLevel:
                    thristBar.UpdateProgress(level);
                    break;
                case ParameterType.HungryLevel:
                    hungerBar.UpdateProgress(level);
                    break;
            }
        }
        /// <summary>
        /// When the engine fails, a BrokenCar remark is also raised with the bubble placed over the
        /// player.
        /// </summary>
        public void UpdateCheckEngineStatus(bool status)
        {
            checkEngineImage.gameObject.SetActive(status);
            if (status)
            {
                GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.BrokenCar, -1f, -1, LevelManager.Instance.CurrentLevel.PlayerTransform);
            }
        }

        public void OpenMissionsClick()
        {
            GUIController.Instance.PushScreen<MissionScreen>(true);
        }

        public void OpenMapClick()
        {
            GUIController.Instance.PushScreen<LocalMapScreen>(true);
        }

        public void ChangeCameraClick()
        {
            Camera cam = Camera.main;
            cam.GetComponent<CameraManager>().ChangeMode();
        }

        public void OpenInventory()
        {
            if (playerListener != null)
            {
                playerListener.OpenInventory();
            }
        }

        /// <summary>
        /// MissionScreen calls this with false when it opens.
        /// </summary>
        public void SetMissionButtonState(bool state)
        {
            openMissionButton.IsOn = state;
        }
    }
}
