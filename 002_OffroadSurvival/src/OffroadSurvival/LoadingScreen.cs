/*
 * Loading screen that registers its latest instance in a static field on Awake, so loaders can set
 * its slider's progress without holding a reference to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class LoadingScreen : GUIScreen
    {
        public static LoadingScreen Instance = null;

        [SerializeField] private Slider progressBar;

        private void Awake()
        {
            Instance = this;
        }

        public void UpdateProgress(float value)
        {
            if (progressBar != null)
            {
                progressBar.value = value;
            }
        }
    }
}
