/*
 * A timed fatigue effect: each time its interval elapses it drains stamina by a fixed amount, and
 * once stamina is already at or below zero it also takes health. The amounts and the interval come
 * from a FatiqueBuffConfig. Any other BuffData only logs a warning and leaves both decrements at
 * 0.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    public class BuffFatigue : Buff
    {
        float decrementStamina;
        float decrementHealth;
        BuffTimer buffTimer = new BuffTimer();

        public BuffFatigue(BuffData buffData)
            : base(BuffType.Fatigue)
        {
            FatiqueBuffConfig buffConfig = buffData as FatiqueBuffConfig;
            if(buffConfig != null)
            {
                decrementStamina = buffConfig.decrementStamina;
                decrementHealth = buffConfig.decrementHealth;
                buffTimer.IntervalSec.CurValue = buffConfig.intervalSec;
            }
            else
            {
                Debug.LogWarning("Buff data other type");
            }
        }

        public override void Update(Parameter[] parameters)
        {
            if(buffTimer.Update(Time.deltaTime))
                UpdateBuff(parameters);
        }

        private void UpdateBuff(Parameter[] parameters)
        {
            int staminaIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.Stamina);
            int healthIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.HealthLevel);

            // Both parameters must exist, or the tick does nothing.
            if(staminaIndex != -1 && healthIndex != -1)
            {
                // The check uses stamina before this tick's drain. With stamina 0.5 and
                // decrementStamina 1, this tick leaves stamina at -0.5 or whatever its setter
                // allows, and health starts dropping from the next tick on.
                if(parameters[staminaIndex].Current <= 0.0001f)
                {
                    float currentValue = parameters[healthIndex].Current;
                    parameters[healthIndex].ChangeCurrentWithReason(currentValue - decrementHealth,
                        ChangeReason.BuffFatique
                    );
                }

                parameters[staminaIndex].Current -= decrementStamina;
            }
        }
    }
}
