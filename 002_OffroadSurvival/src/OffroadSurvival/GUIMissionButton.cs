/*
 * Shows one mission in a list as a toggle: Init receives the mission, the shared ToggleGroup and a
 * callback. Start then shows the localized name and links the toggle, so Init must run before
 * Start.
 */
using VALRABEX.Localization;
using OffroadSurvival.Config;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace OffroadSurvival
{

    public class GUIMissionButton : MonoBehaviour {
        [SerializeField]
        private Text missionName;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image selectionImage;

        private MissionInfo missionInfo;
        private ToggleGroup toggleGroup;
        private Action<MissionInfo> onClick;

        public MissionInfo Info { get { return missionInfo; } }

        private void Start()
        {
            // The localization key is the mission tag plus ".name".
            missionName.text = LocalizationService.Instance.GetTextByKey(missionInfo.tag + ".name");
            var toggle = GetComponent<Toggle>();
            // Without a Toggle component, the button only shows the mission name and never calls
            // onClick.
            if (toggle != null)
            {
                toggle.group = toggleGroup;
                // The selection image follows the toggle state, but onClick fires only when the
                // toggle turns on, not when the group turns it off.
                toggle.onValueChanged.AddListener((isOn) => { selectionImage.gameObject.SetActive(isOn); if (isOn) onClick.Invoke(missionInfo); });
            }

        }

        public void Init(MissionInfo info, ToggleGroup toggleGroup, Action<MissionInfo> onClick)
        {
            this.missionInfo = info;
            this.onClick = onClick;
            this.toggleGroup = toggleGroup;
        }
    }
}
