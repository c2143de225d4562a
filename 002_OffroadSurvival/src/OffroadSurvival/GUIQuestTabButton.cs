/*
 * Changes a quest tab's icon and label color whenever its Toggle changes. References are cached in
 * Awake so they exist before Start adds the listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
	/// <summary>
	/// Кнопка таба выбора раздела в панели открытия выбора квестов
	/// </summary>
	public class GUIQuestTabButton : MonoBehaviour
	{
		[SerializeField]
		private Image activateIcon;
		[SerializeField]
		private Color activateFontColor;
		[SerializeField]
		private Color deActivateFontColor;

		private Text label;
		private Toggle curToggle;

		private void Awake()
		{
			// Takes the first Text in this object or its children as the label.
			label = GetComponentInChildren<Text>();
			curToggle = GetComponent<Toggle>();
		}

		private void Start()
		{
			// The listener runs only when the toggle value changes, so the look for the starting
			// state is not set here.
			curToggle.onValueChanged.AddListener(
				(isChecked) =>
				{
					activateIcon.gameObject.SetActive(isChecked);
					label.color = isChecked ? activateFontColor : deActivateFontColor;
				}
			);
		}
	}
}
