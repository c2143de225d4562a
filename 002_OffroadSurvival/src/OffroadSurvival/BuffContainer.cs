/*
 * Holds the active survival buffs of one object and ticks each of them every frame against the
 * parameter array from parametersSystem. AddBuff builds a buff from the first BuffsConfig entry
 * whose data type matches. RemoveBuff drops the first buff of a given type, and FoundBuff looks
 * one up by its exact class. Disabling the component through Actived stops Update, so every buff's
 * timers pause with it.
 */
using System;
using System.Collections.Generic;
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    public class BuffContainer : MonoBehaviour, IBuffReceiver
    {
        [SerializeField] BuffsConfig buffsData;
        [SerializeField] ParametersSystem parametersSystem;
        List<Buff> buffs = new List<Buff>();

        public bool Actived
        {
            get => enabled;
            set => enabled = value;
        }

        void Start()
        {
            // Empties the list when the component starts, so any buff added before Start runs is
            // discarded.
            buffs.Clear();
        }

        void Update()
        {
            // The list must not gain or lose buffs while this loop runs, or the enumeration
            // throws.
            foreach(Buff buff in buffs)
                buff.Update(parametersSystem.Parameters);
        }

        /// <summary>
        /// Uses the first config entry whose data type matches. If no entry exists, it returns
        /// null and AddBuff adds nothing.
        /// </summary>
        Buff createBuff(BuffType buffType)
        {
            int buffIndex = Array.FindIndex(buffsData.buffs, (data) => data.buffData.type == buffType);
            if(buffIndex != -1)
            {
                Buff buff = null;
                switch(buffType)
                {
                    case BuffType.Hunger:
                        buff = new BuffHunger(buffsData.buffs[buffIndex].buffData);
                        break;
                    case BuffType.Thirst:
                        buff = new BuffThirst(buffsData.buffs[buffIndex].buffData);
                        break;
                    case BuffType.Fatigue:
                        buff = new BuffFatigue(buffsData.buffs[buffIndex].buffData);
                        break;
                    case BuffType.Weather:
                        buff = new BuffWeather(buffsData.buffs[buffIndex].buffData);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(buffType), buffType, null);
                }

                return buff;
            }
            
            return null;
        }

        /// <summary>
        /// Duplicates are not checked, so adding the same type twice yields two buffs that both
        /// apply.
        /// </summary>
        public void AddBuff(BuffType buffType)
        {
            Buff buff = createBuff(buffType);
            if(buff != null)
                buffs.Add(buff);
        }

        public void RemoveBuff(BuffType buffType)
        {
            // Only the first buff of the type is removed; a second copy added by AddBuff keeps
            // running.
            int buffIndex = buffs.FindIndex((buff) => buff.Type == buffType);
            if(buffIndex != -1)
                buffs.RemoveAt(buffIndex);
        }

        public T FoundBuff<T>()
            where T : Buff
        {
            foreach(Buff buff in buffs)
            {
                // The comparison is on the exact type, so a subclass of T is not returned when
                // asking for T.
                if(buff.GetType() == typeof(T))
                    return buff as T;
            }

            return null;
        }
    }
}
