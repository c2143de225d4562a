/*
 * A thirst effect driven by two independent timers: one lowers the thirst level by a fixed step,
 * and the other takes health whenever thirst is at or below zero. Because the intervals are
 * separate, health loss can run faster or slower than the thirst drain. The values come from a
 * ThirstBuffConfig; other BuffData only logs a warning and leaves the amounts at 0.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
	public class BuffThirst : Buff
	{
		float decrementThirst;
        float decrementHealth;
		BuffTimer thirstTimer = new BuffTimer();
        BuffTimer healthTimer = new BuffTimer();

        public BuffThirst( BuffData buffData )
			: base( BuffType.Thirst )
		{
			var buffConfig = buffData as ThirstBuffConfig;
			if(buffConfig != null)
			{
				decrementThirst = buffConfig.decrementThirst;
                decrementHealth = buffConfig.decrementHealth;
                thirstTimer.IntervalSec.CurValue = buffConfig.intervalThirstSec;
                healthTimer.IntervalSec.CurValue = buffConfig.intervalHealthSec;
            }
			else
			{
				Debug.LogWarning( "Buff data other type" );
			}
		}

		public override void Update( Parameter[] parameters )
		{
			// Both timers get the same frame delta. The thirst step runs first, so a health tick
			// in the same frame sees the already lowered thirst.
			if(thirstTimer.Update( Time.deltaTime ))
				UpdateThirst( parameters );
            if(healthTimer.Update(Time.deltaTime))
                UpdateHealth(parameters);
		}

		private void UpdateThirst( Parameter[] parameters )
		{
			int thirstParameterIndex = System.Array.FindIndex(parameters, ( parameter ) => parameter.Type == ParameterType.ThirstLevel );
			if( thirstParameterIndex != -1 )
            {
				parameters[ thirstParameterIndex ].Current -= decrementThirst;
            }
		}

        private void UpdateHealth( Parameter[] parameters )
        {
            int thirstParameterIndex = System.Array.FindIndex(parameters, ( parameter ) => parameter.Type == ParameterType.ThirstLevel );
            int healthParameterIndex = System.Array.FindIndex(parameters, ( parameter ) => parameter.Type == ParameterType.HealthLevel );

            // Health is untouched unless both parameters exist. The threshold here is 0.00001,
            // smaller than the 0.0001 used by the hunger and fatigue buffs.
            if(healthParameterIndex != -1 && thirstParameterIndex != -1 && parameters[thirstParameterIndex].Current <= 0.00001f)
            {
                float currentValue = parameters[healthParameterIndex].Current;
                parameters[healthParameterIndex].ChangeCurrentWithReason(currentValue - decrementHealth,
                    ChangeReason.BuffThrist
                );
            }
        }
	}
}
