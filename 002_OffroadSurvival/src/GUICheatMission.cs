/*
 * A row in a list of missions, with a toggle and a label. Assigning MissionInfo writes the
 * mission's tag into the label.
 */
using UnityEngine;
using UnityEngine.UI;
using OffroadSurvival.Config;

public class GUICheatMission : MonoBehaviour {
	[SerializeField]
	private Toggle toggle;
	public Toggle Toggle { get { return toggle; } set { toggle = value; } }

	private MissionInfo missionInfo;
	public MissionInfo MissionInfo { get { return missionInfo; } set { missionName.text = value.tag; missionInfo = value; } }

	[SerializeField]
	private Text missionName;
}
