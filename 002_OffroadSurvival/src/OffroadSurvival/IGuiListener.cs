namespace OffroadSurvival
{
    /// <summary>
    /// Marks the game object that a screen reports to; the screens cast it to their own interface.
    /// </summary>
    public interface IGuiListener
    {
    }
}
