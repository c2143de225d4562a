/*
 * Pause menu that labels the control hints with their configured key names and offers resuming or
 * leaving to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace OffroadSurvival
{
    public class PauseScreen : GUIScreen
    {
        [SerializeField]
        private KeyCode     inventoryButtonKeyCode;
        [SerializeField]
        private Text        inventoryButtonText;

        [SerializeField]
        private KeyCode     questsButtonKeyCode; 
        [SerializeField]
        private Text        questsButtonText;

        [SerializeField]
        private KeyCode     breakCarButtonKeyCode;
        [SerializeField]
        private Text        breakCarButtonText;

        [Header("Buttons Texts")]
        [SerializeField]
        private KeyCode[]    movementButtonsKeyCodes = new KeyCode[4];
        [SerializeField]
        private Text[]      movementButtonsTexts = new Text[4];
        private void Start()
        {
            
            InitButtonsTexts();
        }

        /// <summary>
        /// Each label shows the KeyCode enum name. Texts and key codes are paired by index, so the
        /// key code array must be at least as long as the text array.
        /// </summary>
        private void InitButtonsTexts()
        {
            for(int i = 0; i < movementButtonsTexts.Length; i++)
            {
                movementButtonsTexts[i].text = movementButtonsKeyCodes[i].ToString();
            }
            inventoryButtonText.text = inventoryButtonKeyCode.ToString();
            questsButtonText.text = questsButtonKeyCode.ToString();
            breakCarButtonText.text = breakCarButtonKeyCode.ToString();

        }

        public void BackClick()
        {
            // Closes the pause screen by hiding the current screen in GUIController.
            GUIController.Instance.HideCurrentScreen();
        }

        public void LeftGameClick()
        {
            GameManager.Instance.LoadMenu();
        }
    }
}
