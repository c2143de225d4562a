/*
 * World map screen: child location markers are collected in Awake and linked to OnLevelClick in
 * Start, and each show refreshes the localized name of the current location and the player
 * markers. Clicking another level opens a trip popup prepared for that level; clicking the current
 * level does nothing.
 */
using VALRABEX.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class GlobalMapScreen : GUIScreen
    {
        [SerializeField]
        private Text placeText;

        private GUILocationOnMap[] locationsOnMap;

        private void Awake()
        {
            locationsOnMap = GetComponentsInChildren<GUILocationOnMap>();
        }

        private void Start()
        {
            foreach (var loc in locationsOnMap)
            {
                loc.InitLocationMarker(OnLevelClick);
            }
        }

        public void BackButtonClick()
        {
            GUIController.Instance.HideCurrentScreen();
        }

        public void MissionButtonClick()
        {
            GUIController.Instance.PushScreen<MissionScreen>(true);
        }

        protected override void OnShow()
        {
            placeText.text = LocalizationService.Instance.GetTextByKey(
                LevelManager.Instance.CurrentLevel.Config.locationName);
            foreach (var loc in locationsOnMap)
            {
                loc.UpdatePlayerMarker();
            }
        }

        private void OnLevelClick(LevelIds levelId)
        {
            // The popup is pushed only if it can be found, after it is initialised with the level
            // that FindLevel returns for the clicked id.
            if (LevelManager.Instance.CurrentLevel.LevelId != levelId)
            {
                var locationTripPopup = GUIController.Instance.FoundScreen<LocationTripPopup>();
                if (locationTripPopup != null)
                {
                    locationTripPopup.Init(LevelManager.Instance.FindLevel(levelId));
                    GUIController.Instance.PushScreen(locationTripPopup, true);
                }
            }
        }
    }
}
