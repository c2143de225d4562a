/*
 * Adds or removes buffs by BuffType and looks up a buff of type T.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IBuffReceiver 
    {
        void AddBuff(BuffType buffType);
        void RemoveBuff(BuffType buffType);
        T FoundBuff<T>() where T : Buff;
    }
}
