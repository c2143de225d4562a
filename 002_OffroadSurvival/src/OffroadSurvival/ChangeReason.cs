/*
 * Reasons a change is tagged with: System, EnemyAttack and four Buff-prefixed causes.
 */
namespace OffroadSurvival
{
public enum ChangeReason
{
    System,
    EnemyAttack,
    BuffCold,
    BuffHungry,
    BuffThrist,
    BuffFatique
}
}
