/*
 * Shows a temperature reading on a slider whose fill and label share a color chosen by band. Below
 * the config's minHeatTemp the color blends from cold toward warm. From there up to warmTemp it is
 * flat warm, and at or above warmTemp it blends from warm toward hot. InitValues has to run before
 * UpdateTemp, because both blends measure their fraction against the slider's min and max.
 */
using UnityEngine;
using UnityEngine.UI;
using OffroadSurvival.Config;
using VALRABEX.Localization;

namespace OffroadSurvival
{
    public class GUITemperatureBar : MonoBehaviour
    {
        [SerializeField] private Slider progressBar;
        [SerializeField] private Text temperatureLabel;
        [SerializeField] private WeatherBuffConfig weatherBuff;
        [SerializeField] private TemperatureParams coldParam;
        [SerializeField] private TemperatureParams warmParam;
        [SerializeField] private TemperatureParams hotParam;

        private void Start()
        {
        }

        public void InitValues(float minValue, float maxValue)
        {
            progressBar.minValue = minValue;
            progressBar.maxValue = maxValue;
        }

        public void UpdateTemp(float curValue)
        {
            TemperatureState state;
            Color targetColor;
            string textKey;
            // Example: with slider min 0 and minHeatTemp 20, a reading of 5 gives t = 5 / 20 =
            // 0.25, a quarter of the way from cold to warm. Readings under the min give a negative
            // t, and Color.Lerp clamps that to pure cold.
            if (curValue < weatherBuff.minHeatTemp)
            {
                state = TemperatureState.Cold;
                var t = (curValue - progressBar.minValue) / (weatherBuff.minHeatTemp - progressBar.minValue);
                targetColor = Color.Lerp(coldParam.color, warmParam.color, t);
                textKey = coldParam.text;
            }
            else if (curValue < weatherBuff.warmTemp)
            {
                state = TemperatureState.Warm;
                targetColor = warmParam.color;
                textKey = warmParam.text;
            }
            else
            {
                state = TemperatureState.Hot;
                // Readings past the slider max give t above 1, which Color.Lerp clamps to pure
                // hot.
                var t = (curValue - weatherBuff.warmTemp) / (progressBar.maxValue - weatherBuff.warmTemp);
                targetColor = Color.Lerp(warmParam.color, hotParam.color, t);
                textKey = hotParam.text;
            }

            // The label text comes from the band's localization key, not from the number.
            temperatureLabel.text = LocalizationService.Instance.GetTextByKey(textKey);
            temperatureLabel.color = targetColor;
            progressBar.fillRect.GetComponent<Image>().color = targetColor;
            progressBar.value = curValue;
        }
    }
}
