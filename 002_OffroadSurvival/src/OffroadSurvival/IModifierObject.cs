namespace OffroadSurvival
{
    /// <summary>
    /// Marks the owner of a parameter modifier, so that the modifier can be removed by its owner.
    /// </summary>
    public interface IModifierObject
    {
    }
}
