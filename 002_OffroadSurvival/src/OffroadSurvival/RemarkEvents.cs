/*
 * Thirty-eight remark event kinds with no explicit values, so each is numbered by position, from
 * LowHealth 0 to AfterSleep 37; the blank lines only group the members, and inserting a member
 * anywhere but the end shifts every later number, which changes what any integer stored earlier in
 * a Unity-serialized field now means.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public enum RemarkEvents
    {
        LowHealth,
        LowThrist,
        LowHunger,
        LowStamina,
        Story,

        LowTemperature,
        LowCarDefense,
        LowFuel,

        /// <summary>
        /// Outdoor is 8 and Indoor is 9; the place kinds that follow run from BanditsBasePlace 13
        /// to FactoryPlace 29.
        /// </summary>
        Outdoor,
        Indoor,

        InHeat,
        OutHeat,

        BrokenCar,

        BanditsBasePlace,
        SwampPlace,
        BanditsCityPlace,
        BanditsVillagePlace,
        FuelingPlace,
        TradersCampPlace,
        CrazyQuestGiverPlace,
        ForrestWithBarrelsPlace,
        BearOnMountainPlace,
        BearWithBarrelsPlace,
        PeacefulCityPlace,
        OilPlace,
        ChestBandits1Place,
        ChestBandits2Place,
        PlanePlace,
        ToxicWastePlace,
        FactoryPlace,

        QuestGiver,
        GetMission,
        EndMission,

        Loot,
        Damage,
        Attack,
        Trader,

        AfterSleep
    }
}
