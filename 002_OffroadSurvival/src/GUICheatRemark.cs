/*
 * A row in a list of remarks. Assigning RemarkInfo shows the remark's type name in the label and
 * sets the toggle to the stored isOn state.
 */
using UnityEngine;
using UnityEngine.UI;
using OffroadSurvival.Config;

public class GUICheatRemark : MonoBehaviour {
	[SerializeField]
	private Toggle toggle;
	public Toggle Toggle { get { return toggle; } set { toggle = value; } }

	private RemarkInfo remarkInfo;
	public RemarkInfo RemarkInfo { get { return remarkInfo; } set { remarkName.text = value.remarkType.ToString(); toggle.isOn = value.isOn; remarkInfo = value; } }

	[SerializeField]
	private Text remarkName;
}
