/*
 * Handles a dropped object arriving on a container and returns a bool result.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public interface IDropListener
    {
        bool OnDrop(GameObject dropObject, GameObject receiveContainer);
    }
}
