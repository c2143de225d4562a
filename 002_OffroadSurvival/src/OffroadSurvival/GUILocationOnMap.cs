/*
 * Shows a map location's localized name, marks it when it is the current level, and reports its
 * level id on pointer down. InitLocationMarker has to run before UpdatePlayerMarker, because it
 * records the base position that each update scales from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using OffroadSurvival;

namespace OffroadSurvival
{
    public class GUILocationOnMap : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private LevelIds levelId;
        [SerializeField]
        private Text locationName;
        [SerializeField]
        private Image playerMarker;        

        private System.Action<LevelIds> onLevelClick;
        private Vector3 startLocalPos;

        private void Start()
        {
            OffroadSurvival.Config.LevelConfig level = LevelManager.Instance.FindLevel(levelId);
            // A level id with no config leaves the name text as authored.
            if (level != null)
            {
                locationName.text = VALRABEX.Localization.LocalizationService.Instance.GetTextByKey(level.locationName);
            }
        }

        public void InitLocationMarker(System.Action<LevelIds> onLevelClick)
        {
            this.onLevelClick = onLevelClick;
            startLocalPos = GetComponent<RectTransform>().localPosition;
        }

        public void UpdatePlayerMarker()
        {
            bool marked = LevelManager.Instance.CurrentLevel.LevelId == levelId;
            playerMarker.gameObject.SetActive(marked);

            Vector3 pos;
            pos.x = startLocalPos.x;
            // Y is scaled by 1.6 times height over width: at 1920 by 1080, a base of 100 becomes
            // 100 * 1.6 * 0.5625 = 90. Scaling from the stored base keeps repeated calls from
            // compounding.
            pos.y = startLocalPos.y * 1.6f * (Screen.height / (float)Screen.width);
            pos.z = startLocalPos.z;
            GetComponent<RectTransform>().localPosition = pos;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if(onLevelClick != null)
            {
                onLevelClick(this.levelId);
            }
        }
    }
}
