/*
 * Keeps a buff type fixed at construction; Update takes a parameter array and does nothing unless
 * overridden.
 */
using UnityEngine;
using UnityEngine.Events;

namespace OffroadSurvival
{
    public class Buff
    {
        private BuffType type;

        public Buff(BuffType type)
        {
            this.type = type;
        }

        public BuffType Type => type;

        public virtual void Update(Parameter[] parameters)
        {
        }
    }
}
