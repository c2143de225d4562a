/*
 * Shows one icon-and-text row. Init stores the values and Start applies them, so Init has to come
 * first, right after Instantiate, and Init calls after Start are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class GUIItemProperty : MonoBehaviour
    {
        [SerializeField]
        private Image propertyIcon;
        [SerializeField]
        private Text propertyText;

        private Sprite propIcon;
        private string propText;

        public void Init(Sprite propIcon, string propText)
        {
            this.propIcon = propIcon;
            this.propText = propText;
        }

        private void Start()
        {
            propertyIcon.sprite = propIcon;
            propertyText.text = propText;
        }
    }
}
