/*
 * A timed hunger effect built like the fatigue buff. Each interval it lowers the hunger level, and
 * once that level has already reached zero it also lowers health through ChangeCurrentWithReason
 * with the hunger reason. The values come from a HungryBuffConfig; any other BuffData leaves the
 * decrements at 0.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
   public class BuffHunger : Buff
   {
      float decrementHunger;
      float decrementHealth;
      private BuffTimer buffTimer = new BuffTimer();

      public BuffHunger( BuffData buffData )
         : base( BuffType.Hunger )
      {
         var buffConfig = buffData as HungryBuffConfig;
         if(buffConfig != null)
         {
            decrementHunger = buffConfig.decrementHungry;
            decrementHealth = buffConfig.decrementHealth;
            buffTimer.IntervalSec.CurValue = buffConfig.intervalSec;
         }
         else
         {
            Debug.LogWarning( "Buff data other type" );
         }
      }

      public override void Update( Parameter[] parameters )
      {
         if( buffTimer.Update( Time.deltaTime ) )
            UpdateBuff( parameters );
      }

      private void UpdateBuff(Parameter[] parameters)
      {
         int hungerParameterIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.HungryLevel);
         int healthParameterIndex = System.Array.FindIndex(parameters, (parameter) => parameter.Type == ParameterType.HealthLevel);
         
         if(hungerParameterIndex != -1 && healthParameterIndex != -1)
         {
            // This is tested before the drain below, so health starts dropping on the tick after
            // hunger reaches zero. The 0.0001 margin lets a value that is only near zero after
            // repeated float subtraction still count as empty.
            if (parameters[hungerParameterIndex].Current <= 0.0001f)
            {
               float currentValue = parameters[healthParameterIndex].Current;
               parameters[healthParameterIndex].ChangeCurrentWithReason(currentValue - decrementHealth,
                  ChangeReason.BuffHungry
               );
            }
            
            parameters[hungerParameterIndex].Current -= decrementHunger;
         }
      }
   }
}
