/*
 * Names the four buffs: Hunger, Thirst, Fatigue and Weather.
 */
namespace OffroadSurvival
{

	public enum BuffType
	{
	    Hunger,
	    Thirst,
	    Fatigue,
	    Weather
	}
}
