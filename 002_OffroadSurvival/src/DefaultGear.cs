/*
 * Resets the gear display to drive whenever this component is enabled or disabled. Both handlers
 * make the same change: the D object, image and button are switched on, and the R object, image
 * and button are switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using OffroadSurvival;


public class DefaultGear : MonoBehaviour {
	[SerializeField]
	GameObject gearD;
	[SerializeField]
	GameObject gearR;
	[SerializeField]
	Image gearDImage;
	[SerializeField]
	Image gearRImage;
	[SerializeField]
	Button gearDButton;
	[SerializeField]
	Button gearRButton;

	private void OnEnable()
	{
		gearD.SetActive(true);
		gearDImage.enabled = true;
		gearDButton.enabled = true;
		gearR.SetActive(false);
		gearRButton.enabled = false;
		gearRImage.enabled = false;
	}
	
	private void OnDisable()
	{
		gearD.SetActive(true);
		gearDImage.enabled = true;
		gearDButton.enabled = true;
		gearR.SetActive(false);
		gearRButton.enabled = false;
		gearRImage.enabled = false;
	}
}
