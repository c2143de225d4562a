/*
 * Draws a world-space bar whose filler sprite is scaled along X to show a value within a range,
 * fades it in and out with LeanTween, and turns it toward the main camera every frame. Init sets
 * the range and value, Start draws it, and UpdateValue redraws it. Show and Hide share fadeState
 * and barDescr, so a new fade can cancel an unfinished opposite one.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class GUIEnemiesBar3D : MonoBehaviour
    {
        [SerializeField] private Transform fillerSprite;

        private float minScaleX;
        private float maxScaleX;
        private float minValue;
        private float maxValue;
        private float curValue;
        /// <summary>
        /// Handle of the running fade tween; it is read only while fadeState is Show or Hide, which
        /// is after it has been assigned.
        /// </summary>
        private LTDescr barDescr;
        
        private FadeState fadeState = FadeState.None;
        
        private void Awake()
        {
            // The filler's authored X scale is taken as a full bar.
            maxScaleX = fillerSprite.localScale.x;
        }

        private void Start()
        {
            UpdateValue(curValue);
        }

        public void Show()
        {
            Debug.Log("Show bar with activate");
            if(fadeState == FadeState.Show){ 
                return; 
            } 
            if(fadeState == FadeState.Hide)
            {
                // Cancelling the hide also stops its completion callback, which would otherwise
                // deactivate the bar that is being shown.
                LeanTween.cancel(barDescr.id);
            }
            
            fadeState = FadeState.Show;
            this.gameObject.SetActive(true); 
            barDescr = LeanTween.alpha(fillerSprite.gameObject, 1f, 0.2f).setOnComplete(() => { fadeState = FadeState.None; } );
        }

        public void Hide()
        {
            if(fadeState == FadeState.Hide || !this.gameObject.activeSelf) return;
            if(fadeState == FadeState.Show){ 
                LeanTween.cancel(barDescr.id);
            }
            
            Debug.Log("Hide bar");
            fadeState = FadeState.Hide;
            barDescr = LeanTween.alpha(fillerSprite.gameObject, 0, 0.2f ).setOnComplete( () =>
            {
                Debug.Log("Deactivate bar");
                fadeState = FadeState.None;
                this.gameObject.SetActive(false); 
                } );
        }

        public void Init(float maxValue, float minValue, float curValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.curValue = curValue;
        }

        public void UpdateValue(float curValue)
        {
            // A max near zero, as before Init runs, leaves the filler unchanged.
            if (Mathf.Abs(maxValue) < 0.0001f)
            {
                return;
            }

            this.curValue = Mathf.Clamp(curValue, minValue, maxValue);
            // Example: range 0 to 100, value 25 and a full scale of 2 give 0.25 * 2 = 0.5.
            float newScaleX = (this.curValue-minValue) / (maxValue-minValue) * maxScaleX;
            LeanTween.scaleX(fillerSprite.gameObject, newScaleX, 0.2f);
        }

        private void Update()
        {
            transform.LookAt(Camera.main.transform);
        }
    }
}
