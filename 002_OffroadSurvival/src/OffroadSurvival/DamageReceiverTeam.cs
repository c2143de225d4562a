/*
 * Three sides that can receive damage: the player, enemies and the player's car.
 */
namespace OffroadSurvival
{
public enum DamageReceiverTeam
{
    Player,
    Enemies,
    PlayerCar
}
}
