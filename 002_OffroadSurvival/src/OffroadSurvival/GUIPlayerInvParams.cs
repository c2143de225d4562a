/*
 * Copies the player's parameters from a ParametersSystem into stat bars and text fields. Each
 * parameter is looked up by type and skipped if missing, so its widget keeps its previous value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
	/// <summary>
	/// Отвечает за отображение текущих параметров игрока
	/// </summary>
	public class GUIPlayerInvParams : MonoBehaviour
	{
		[SerializeField]
		private GUIStatBar healthBar;
		[SerializeField]
		private GUIStatBar hungerBar;
		[SerializeField]
		private GUIStatBar thirstBar;
		[SerializeField]
		private GUITemperatureBar tempBar;
		[SerializeField]
		Text damageText;
		[SerializeField]
		Text defenseText;
		[SerializeField]
		Text respawnTabletText;

		/// <summary>
		/// Обновляет информацию о параметрах игрока
		/// </summary>
		/// <param name="paramSystem">параметры игрока</param>
		public void UpdateParams(ParametersSystem paramSystem)
		{
			// The bar's range is reset from Min and Max before the current value is set, so a
			// changed maximum is shown on the same call.
			Parameter param = paramSystem.FindParam(ParameterType.HealthLevel);
			if (param != null)
			{
				healthBar.InitValues(param.Min, param.Max);
				healthBar.UpdateProgress(param.Current);
			}

			param = paramSystem.FindParam(ParameterType.HungryLevel);
			if (param != null)
			{
				hungerBar.InitValues(param.Min, param.Max);
				hungerBar.UpdateProgress(param.Current);
			}

			param = paramSystem.FindParam(ParameterType.ThirstLevel);
			if (param != null)
			{
				thirstBar.InitValues(param.Min, param.Max);
				thirstBar.UpdateProgress(param.Current);
			}

			param = paramSystem.FindParam(ParameterType.Temperature);
			if (param != null)
			{
				tempBar.InitValues(param.Min, param.Max);
				// Temperature uses its own bar type and UpdateTemp instead of UpdateProgress.
				tempBar.UpdateTemp(param.Current);
			}

			param = paramSystem.FindParam(ParameterType.Defense);
			if (param != null)
			{
				// The "0" format rounds to a whole number, e.g. 7.6 is shown as 8.
				defenseText.text = param.Current.ToString("0");
			}

			param = paramSystem.FindParam(ParameterType.Damage);
			if (param != null)
			{
				// Damage is shown as a range, e.g. Min 12.4 and Max 18.6 give "12-19".
				damageText.text = param.Min.ToString("0") + "-" + param.Max.ToString("0");
			}

			// The respawn tablet count comes from DataManager and is written on every call,
			// whether or not any parameter was found.
			respawnTabletText.text = DataManager.Instance.GetRespawnTabletCount().ToString("0");
		}
	}
}
