/*
 * A weather effect with two timers. One moves the temperature parameter by a fixed step: down
 * normally, and up while SetHeatState(true) is in force. The other takes health when temperature
 * is below minHeatTemp and the current player is not at home. The cooling interval is exposed as
 * TemperatureInterval; while heating, the timer reads that interval without its modifiers.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
   public class BuffWeather : Buff
   {
      private float decrementHealth;
      private float changeTemperatureValue;
      private float minHeatTemp;
      private bool heatEnabled = false;
      private BuffTimer buffTimerColdTemperature = new BuffTimer();
      private BuffTimer buffTimerHealth = new BuffTimer();

      public BuffWeather( BuffData buffData )
         : base( BuffType.Weather )
      {
         var buffConfig = buffData as WeatherBuffConfig;
         if(buffConfig != null)
         {
            decrementHealth = buffConfig.decrementHealth;
            changeTemperatureValue = buffConfig.changeTempValue;
            minHeatTemp = buffConfig.minHeatTemp;
            buffTimerColdTemperature.IntervalSec.CurValue = buffConfig.intervalTemperatureSec;
            buffTimerHealth.IntervalSec.CurValue = buffConfig.intervalHealthSec;
         }
         else
         {
            Debug.LogWarning( "Buff data other type" );
         }
      }

      public SimpleParameter TemperatureInterval => buffTimerColdTemperature.IntervalSec;

      public override void Update( Parameter[] parameters )
      {
         if(buffTimerColdTemperature.Update( Time.deltaTime ))
            UpdateTemperature( parameters );
         if(buffTimerHealth.Update( Time.deltaTime ))
            UpdateHealth( parameters );
      }

      private void UpdateTemperature( Parameter[] parameters )
      {
         int temperatureIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.Temperature);
         // Example: with a step of 2, each temperature tick adds 2 while heating and subtracts 2
         // otherwise.
         float setValue = heatEnabled ? changeTemperatureValue : -changeTemperatureValue;

         if(temperatureIndex != -1)
         {
            parameters[temperatureIndex].Current += setValue;
         }
      }

      private void UpdateHealth( Parameter[] parameters )
      {
         int healthParameterIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.HealthLevel );
         int temperatureIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.Temperature);

         if(healthParameterIndex != -1 && temperatureIndex != -1 && parameters[temperatureIndex].Current < minHeatTemp)
         {
            // This is checked only after the cold test, so the player lookup runs only when health
            // would drop. Being at home blocks the damage but not the cooling.
            if(LevelManager.Instance.CurrentPlayer.IsHome)
               return;
            
            float currentValue = parameters[healthParameterIndex].Current;
            parameters[healthParameterIndex].ChangeCurrentWithReason(currentValue - decrementHealth,
               ChangeReason.BuffCold
            );
         }
      }

      public void SetHeatState( bool isHeatState )
      {
         heatEnabled = isHeatState;
         // Heating also makes the temperature timer ignore interval modifiers, so a modified
         // cooling rate does not change the warming rate.
         buffTimerColdTemperature.IsRawValue = isHeatState;
      }
   }
}
