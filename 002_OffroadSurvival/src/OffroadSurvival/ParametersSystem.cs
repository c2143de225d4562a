/*
 * Holds a character's serialized parameter set and passes their changes on to registered
 * listeners. ResetParams gives each parameter a handler that sends the parameter's type, old and
 * new value and reason to every listener. It must run before changes or modifier calls are to
 * reach listeners. Damage is applied to health after a percentage defense, and saved values are
 * restored by type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OffroadSurvival
{
    public class ParametersSystem : MonoBehaviour
    {
        [SerializeField]
        private Parameter[] parameters;

        private bool isAlive = true;

        private List<IParametersListener> listeners = new List<IParametersListener>();

        public Parameter[] Parameters => parameters;

        private void Start()
        {
        }

        /// <summary>
        /// Runs in two passes: first it drops every old handler, then it installs a new one per
        /// parameter. With isImmediateUpdate left at its default, each install at once sends
        /// listeners the current value as old and new.
        /// </summary>
        public void ResetParams()
        {
            // Сначала удаляем старые обработчики
            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    parameter.ClearChangeResponse();
                }
            }

            // Добавляем обработчики
            foreach (Parameter curParam in parameters)
            {
                // The type is copied into a local per iteration, so each closure reports its own
                // parameter's type.
                ParameterType curParamType = curParam.Type;

                curParam.SetChangeResponse(delegate (float oldValue, float newValue, ChangeReason reason)
                {
                    // Сообщаем слушателям
                    listeners.ForEach(delegate (IParametersListener listener)
                    {
                        listener.OnParamChanged(curParamType, oldValue, newValue, reason);
                    });
                });
            }
        }

        public void RaiseChangedEvent()
        {
            foreach (Parameter param in parameters)
            {
                param.CallOnChange();
            }
        }

        // Найти параметр по типу
        public Parameter FindParam(ParameterType type)
        {
            // Returns the first parameter of the type, or null when none matches.
            int findIndex = System.Array.FindIndex(parameters, delegate (Parameter parameter) { return parameter.Type == type; });

            if (findIndex != -1)
                return parameters[findIndex];

            return null;
        }

        #region Добавление/удаление слушателей событий изменения параметров

        public void AddListener(IParametersListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(IParametersListener listener)
        {
            listeners.Remove(listener);
        }

        #endregion

        #region Установка/получение урона

        // Дать урон параметрам (будет вызываться в EnemyControl, когда враг нападает)
        public void GiveDamage(float damageValue)
        {
            Parameter defenseParam = FindParam(ParameterType.Defense);
            Parameter healthParam = FindParam(ParameterType.HealthLevel);

            float defenseValue = 0f;

            // Defense is a percentage of incoming damage: 50 damage with 20 defense removes 10,
            // leaving 40; a defense of 100 or more clamps the damage to 0 and leaves health alone.
            if (defenseParam != null)
            {
                defenseValue = defenseParam.Current;
            }

            // Высчитываем урон. В защите записываем проценты от входящего урона
            float damageToSet = Mathf.Max(damageValue - (damageValue * defenseValue / 100), 0);

            // О том, что получили дамаг, сообщат события изменения параметров, там идет обработка смерти
            if (damageToSet > 0)
            {
                float curHealth = healthParam.Current;
                // Health is lowered from its clamped Current with the EnemyAttack reason, so
                // listeners can tell attack damage from other changes.
                healthParam.ChangeCurrentWithReason(curHealth - damageToSet, ChangeReason.EnemyAttack);
            }
        }

        public float GetDamage()
        {
            // Получаем случайное влияние урона из диапазона
            Parameter damageParam = FindParam(ParameterType.Damage);

            // Float Random.Range includes both ends, and Min and Max include their modifiers, so a
            // range of 5 to 10 may return either bound.
            return Random.Range(damageParam.Min, damageParam.Max);
        }

        #endregion


        public void Load(ParameterData[] parameters)
        {
            if (parameters == null)
            {
                return;
            }

            foreach (ParameterData param in parameters)
            {
                Parameter foundParam = FindParam(param.type);
                if (foundParam != null)
                {
                    // Restores through the Current setter, so unchanged parameters keep their
                    // values and handlers hear only real changes; saved types with no matching
                    // parameter are skipped.
                    foundParam.Current = param.current;
                }
            }
        }
    }
}
