/*
 * Forwards every change of health, hunger, thirst, stamina or temperature to the OverlayScreen
 * found through GUIController, as the matching remark event with the new value. Other parameter
 * types are ignored. The old value and the change reason are not used, and rises are forwarded as
 * well as drops.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerRemarks : MonoBehaviour, IParametersListener
    {
        public void OnParamChanged(ParameterType type, float oldValue, float newValue, ChangeReason reason)
        {
            switch (type)
            {
                case ParameterType.HealthLevel:
                    // The screen is looked up again on each call rather than cached.
                    GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowHealth, newValue);
                    break;
                case ParameterType.HungryLevel:
                    GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowHunger, newValue);
                    break;
                case ParameterType.ThirstLevel:
                    GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowThrist, newValue);
                    break;
                case ParameterType.Stamina:
                    GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowStamina, newValue);
                    break;
                case ParameterType.Temperature:
                    GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowTemperature, newValue);
                    break;
                default:
                    break;
            }
        }
    }
}
