/*
 * Eight mission kinds numbered by order, SearchContainer 0 through Sleep 7.
 */
using UnityEngine;

namespace OffroadSurvival.Config
{
    public enum MissionType
    {
        SearchContainer,
        KillEnemies,
        KillAndRobEnemy,
        FindItem,
        Reach,
        EquipCar,
        Bring,
        Sleep
    }
}
