/*
 * Enums for container kinds, special container kinds, mission states, interaction kinds and item
 * classes; each enum is numbered by declaration order from 0.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum ItemContainerType
    {
        Default,
        Player,
        Car
    }

    public enum SpecialContainersType
    { 
        None,
        CarCarrier
    }

    public enum MissionState
    {
        Disabled,
        Actived,
        Finished
    }

    public enum InteractionType
    {
        Pickup,
        GetIntoCar,
        Garage,
        MissionGiverZone,
        MissionAcceptZone,
        Trader,
        Teleport,
        Evacuate,

        /// <summary>
        /// None comes last, so it is 8, and default(InteractionType) is Pickup, not None.
        /// </summary>
        None
    }

    public enum ItemClass
    {
        Consumed,
        CarMods,
        Equipment
    }
}
