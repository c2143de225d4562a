/*
 * Shows one property row: Init stores the icon, a localization key and a display value, and Start,
 * which must come after Init, writes them to the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using VALRABEX.Localization;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUIShopItemProperty : MonoBehaviour {
        [SerializeField]
        Image propertyIcon;
        [SerializeField]
        Text propertyText;
        [SerializeField]
        Text propertyValue;
        
        Sprite propIcon;
        string propText;
        string propValue;

        public void Init(Sprite propIcon, string propText, string propValue)
        {
            this.propIcon = propIcon;
            this.propText = propText;
            this.propValue = propValue;
        }

        void Start()
        {
            propertyIcon.sprite = propIcon;
            propertyText.text = LocalizationService.Instance.GetTextByKey(propText);
            // The value is shown as given, without localization.
            propertyValue.text = propValue;
        }

    }
}
