/*
 * Fills a trip popup from a level config: the localized name and description, the image and the
 * power requirement. It also keeps the level id. The back button hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using OffroadSurvival.Config;
using VALRABEX.Localization;

namespace OffroadSurvival
{
    public class LocationTripPopup : GUIScreen
    {
        [SerializeField] private Text locationName;
        [SerializeField] private Text locationDescription;
        [SerializeField] private Image locationImage;
        [SerializeField] private Text powerTextValue;

        LevelIds levelId;
        public void Init(LevelConfig levelConfig)
        {
            locationName.text = LocalizationService.Instance.GetTextByKey(levelConfig.locationName);
            locationDescription.text = LocalizationService.Instance.GetTextByKey(levelConfig.locationDescription);
            locationImage.sprite = levelConfig.sprite;
            // The "0" format rounds to a whole number, so 12.6 shows as 13.
            powerTextValue.text = levelConfig.powerNeeds.ToString("0");
            this.levelId = levelConfig.levelId;
        }

        public void BackButtonClick()
        {
            GUIController.Instance.HideCurrentScreen();
        }

        public void GoButtonClick()
        {
        }

        protected override void OnShow()
        {
            
        }
    }
}
