/*
 * Four move button directions, Forward 0, Back 1, Left 2 and Right 3.
 */
using CnControls;

namespace OffroadSurvival
{
    public enum MoveButtonType
    {
        Forward,
        Back,
        Left,
        Right
    }
}
