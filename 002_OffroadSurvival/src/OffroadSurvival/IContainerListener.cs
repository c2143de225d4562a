/*
 * Callbacks for item removal, item addition with a count, and the end of an interaction.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IContainerListener
    {
        void OnItemRemove(Item item);
        void OnItemAdded(Item item, int count);
        void OnFinishInteraction();
    }
}
