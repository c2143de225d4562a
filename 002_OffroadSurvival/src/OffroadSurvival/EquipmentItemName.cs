/*
 * A flat list of equipment item names that mixes garments such as Jacket and FurCoat,
 * Boot-prefixed footwear and tools such as Axe and Knife.
 */
namespace OffroadSurvival
{
public enum EquipmentItemName
    {
        Kid,
        Sport,
        Officer,
        Soviet,
        WaterJacket,
        Tulup,
        Kurtec,
        Jacket,
        FurCoat,
        BootDef,
        BootArmy,
        BootRubber,
        BootValenki,
        Fomka,
        Axe,
        Knife,
        LumpHammer,
        Screwdriver,
        BootCombat,
        TulupCombat
    }
}
