/*
 * Names each consumable item, from water bottles to GasCan, and the three consumed kinds: water,
 * food and fuel.
 */
namespace OffroadSurvival
{
public enum ConsumedItemName
{
    WaterBottle,
    WaterBottleBig,
    Moonshine,
    CannedApple,
    CannedSardines,
    CannedTuna,
    Berries,
    Meat,
    MeatBone,

    GasCan
}

public enum ConsumedType
{
    Water,
    Food,
    Fuel
}
}
