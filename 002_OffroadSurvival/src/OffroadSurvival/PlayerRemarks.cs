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
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowHealth, newValue);
                    break;
                case ParameterType.HungryLevel:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowHunger, newValue);
                    break;
                case ParameterType.ThirstLevel:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowThrist, newValue);
                    break;
                case ParameterType.Stamina:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowStamina, newValue);
                    break;
                case ParameterType.Temperature:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowTemperature, newValue);
                    break;
                default:
                    break;
            }
        }
    }
}
