using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerRemarks : MonoBehaviour, IParametersListener
    {
        public void OnParamChanged(ParameterType type, float oldHealth, float newHealth, ChangeReason reason)
        {
            switch (type)
            {
                case ParameterType.HealthLevel:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowHealth, newHealth);
                    break;
                case ParameterType.HungryLevel:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowHunger, newHealth);
                    break;
                case ParameterType.ThirstLevel:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowThrist, newHealth);
                    break;
                case ParameterType.Stamina:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowStamina, newHealth);
                    break;
                case ParameterType.Temperature:
                    Singleton<GUIController>.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.LowTemperature, newHealth);
                    break;
                default:
                    break;
            }
        }
    }
}
