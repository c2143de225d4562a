using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    /// <summary>
    /// Выводит в элемент интерфейса информацию о текущем прогрессе какой либо характеристики
    /// </summary>
    public class GUIStatBar : MonoBehaviour
    {
        [SerializeField]
        private Slider progressBar;
        [SerializeField]
        private Text progressValue;

        /// <summary>
        /// Инициализации границ значений слайдера
        /// </summary>
        /// <param name="minValue">минимальное значение</param>
        /// <param name="maxValue">максимальное значение</param>
        public void InitValues(float minValue, float maxValue)
        {
            progressBar.minValue = minValue;
            progressBar.maxValue = maxValue;
        }

        /// <summary>
        /// Обновляет текущие значения
        /// </summary>
        /// <param name="curValue">текущее значение</param>
        public void UpdateProgress(float curValue)
        {
            progressBar.value = curValue;
            if (progressValue != null)
            {
                // Shows rounded current over rounded max, e.g. 73.6 of 100 reads "74/100".
                progressValue.text = curValue.ToString("0") + "/" + progressBar.maxValue.ToString("0");
            }
        }

    }
}
