/*
 * Equipment slot kinds: Cap, Bodywear, Footwear and Weapon.
 */
namespace OffroadSurvival
{
public enum EquipmentType
{
	Cap,
	Bodywear,
	Footwear,
	Weapon
}
}
