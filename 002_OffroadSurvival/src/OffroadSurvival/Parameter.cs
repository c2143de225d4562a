/*
 * Stat values with temporary modifiers. SimpleParameter holds a base number and a list of
 * modifiers, one per source object, and computes the modified value on each read. Parameter
 * combines three of them, current, minimum and maximum, and reports Current clamped between the
 * modified bounds. It forwards changes to one handler as old value, new value and reason. Changes
 * are dropped while the unchanged flag is set, and modifier changes report the affected value as
 * both old and new.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
    [System.Serializable]
    // Простейший параметр, который может иметь набор модификаторов (бонусов и штрафов)
    public class SimpleParameter
    {
        [SerializeField]
        private float curValue;

        /// <summary>
        /// Private and without SerializeField, so Unity does not serialize modifiers; only the base
        /// value is saved with the object.
        /// </summary>
        private List<ModifierPair> modifiers = new List<ModifierPair>();

        public float CurValue
        {
            // Absolute modifiers add their value, and every other type adds a fraction of the
            // unmodified base, so fractions don't compound: base 100 with +10 absolute and two 0.2
            // modifiers gives 100 + 10 + 20 + 20 = 150.
            get
            {
                float retValue = curValue;

                foreach (ModifierPair curModifier in modifiers)
                {
                    switch (curModifier.modifierType)
                    {
                        case ParamModifierType.Absolute:
                            retValue += curModifier.modValue;
                            break;
                        default:
                            retValue += curValue * curModifier.modValue;
                            break;
                    }

                }

                return retValue;
            }
            // The setter writes the base value only; modifiers stay in place.
            set => curValue = value;
        }

        public float CurValueWithoutMods
        {
            get => curValue;
            set => curValue = value;
        }

        // Добавляем модификатор. Проверяем существует ли такой же (от того же предмета)
        public void AddModifier(float paramValue, ParamModifierType modType, IModifierObject newModifierObject)
        {
            // Sources match by == on the interface reference. A second modifier from the same
            // source is ignored, not replaced, so changing its value needs RemoveModifier first.
            int index = modifiers.FindIndex(delegate (ModifierPair modifier) { return modifier.modifierObject == newModifierObject; });

            if (index == -1)
            {
                modifiers.Add(new ModifierPair() { modValue = paramValue, modifierType = modType, modifierObject = newModifierObject });
            }
        }

        // Удаляем модификатор
        public void RemoveModifier(IModifierObject newModifierObject)
        {
            int index = modifiers.FindIndex(delegate (ModifierPair modifier) { return modifier.modifierObject == newModifierObject; });

            if (index != -1)
            {
                modifiers.RemoveAt(index);
            }
        }

    }

    [System.Serializable]
    public class Parameter
    {
        [SerializeField]
        private ParameterType paramType;

        [SerializeField]
        private SimpleParameter current;
        [SerializeField]
        private SimpleParameter baseMin;

        [SerializeField]
        private SimpleParameter baseMax;

        [SerializeField]
        private bool unchanged = false;

        public Parameter(ParameterType paramType, float baseMin, float baseMax, float current)
        {
            this.paramType = paramType;
            // The object initializers go through the CurValue setter, which sets the base value of
            // each new part with no modifiers.
            this.baseMax = new SimpleParameter()
            {
                CurValue = baseMax
            };
            this.baseMin = new SimpleParameter()
            {
                CurValue = baseMin
            };
            this.current = new SimpleParameter()
            {
                CurValue = current
            };
        }

        public ParameterType Type => paramType;
        public bool UnchangedFlag 
        {
            get => unchanged;
            set => unchanged = value;
        }

        // Текущее значение, которое можно менять
        public float Current
        {
            // Clamps the modified current value into the modified bounds: base 120 with Max 100
            // reads as 100, while 120 stays stored.
            get => Mathf.Clamp(current.CurValue, Min, Max);
            // Assignment goes through ChangeCurrentWithReason with the System reason, so it obeys
            // the unchanged flag and notifies only on a real change.
            set => ChangeCurrentWithReason(value, ChangeReason.System);
        }
        public float Max => baseMax.CurValue;
        public float Min => baseMin.CurValue;

        private System.Action<float, float, ChangeReason> onChange;

        /// <summary>
        /// Holds a single handler, so setting one replaces the previous one. With
        /// isImmediateUpdate, the handler at once receives the current value as both old and new.
        /// </summary>
        public void SetChangeResponse(System.Action<float, float, ChangeReason> changeResponse, bool isImmediateUpdate = true)
        {
            onChange = changeResponse;

            // Отправляем обработчику значения старые равные новым, потом в код попадаем один раз только, то есть сразу как установили обработчик
            if (isImmediateUpdate)
            {
                float curValue = Current;
                onChange(curValue, curValue, ChangeReason.System);
            }
        }

        // Дополнительный костыльный способ явного вызова onChange извне, так сделано ах для продвинутого обработчика у энергии. В теории пробовать переместить
        // вызов второго метода в SetChangeResponse, тогда нет необходимости вводить дополнительный костыльный метод, но проверить отдельно, так как может
        // сломаться что-то
        public void CallOnChange()
        {
            // Repeats the immediate update of SetChangeResponse for a handler that is already set.
            float curValue = Current;
            onChange(curValue, curValue, ChangeReason.System);
        }

        // Для удаления обработчика событий
        public void ClearChangeResponse()
        {
            onChange = null;
        }

        // Добавление модификатора
        public void AddModifier(ParamModifier newModifier, IModifierObject newModifierObject)
        {
            // Each level adds to its own part and then notifies with that part's value, Current,
            // Max or Min, as both old and new; a level matching none of the three changes nothing.
            if (newModifier.paramLevel == ParamValueLevel.Current)
            {
                current.AddModifier(newModifier.paramValue, newModifier.modifierType, newModifierObject);
                float curValue = Current;
                onChange(curValue, curValue, ChangeReason.System);
            }
            else if (newModifier.paramLevel == ParamValueLevel.Max)
            {
                baseMax.AddModifier(newModifier.paramValue, newModifier.modifierType, newModifierObject);
                float curValue = Max;
                onChange.Invoke(curValue, curValue, ChangeReason.System);
            }
            else if (newModifier.paramLevel == ParamValueLevel.Min)
            {
                baseMin.AddModifier(newModifier.paramValue, newModifier.modifierType, newModifierObject);
                float curValue = Min;
                onChange(curValue, curValue, ChangeReason.System);
            }

        }

        // Удаление модификатора
        public void RemoveModifier(ParamValueLevel level, IModifierObject newModifierObject)
        {
            // Mirrors AddModifier: removing for a source that has no modifier at this level still
            // notifies.
            if (level == ParamValueLevel.Current)
            {
                current.RemoveModifier(newModifierObject);
                float curValue = Current;
                onChange(curValue, curValue, ChangeReason.System);
            }
            else if (level == ParamValueLevel.Max)
            {
                baseMax.RemoveModifier(newModifierObject);
                float curValue = Max;
                onChange(curValue, curValue, ChangeReason.System);
            }
            else if (level == ParamValueLevel.Min)
            {
                baseMin.RemoveModifier(newModifierObject);
                float curValue = Min;
                onChange(curValue, curValue, ChangeReason.System);
            }
        }


        // Метод для изменения значения с указанием причины
        public void ChangeCurrentWithReason(float value, ChangeReason reason)
        {
            // Если параметр помечен, что нельзя его изменять извне
            if (unchanged)
                return;

            // prevValue is the Current that was reported before.
            float prevValue = Current;
            // The raw value is stored unclamped; only the reported values before and after are
            // clamped. Setting 150 when Current is already at Max 100 gives prev 100 and new 100,
            // so no event is raised.
            current.CurValue = value;
            float newValue = Current;
            // Бросаем событие изменения только если стоит обработчик и если значение изменилось
            if (onChange != null && System.Math.Abs(newValue - prevValue) > 0.00001f)
                onChange(prevValue, newValue, reason);
        }
    }
}
