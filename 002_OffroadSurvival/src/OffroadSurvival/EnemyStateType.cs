/*
 * Enemy behaviour states, in the order Patrol, Chase and Attack.
 */
namespace OffroadSurvival
{
	public enum EnemyStateType
	{
	    Patrol,
	    Chase,
	    Attack
	}
}
