// Stand-in for Unity: the UnityEngine.Sprites namespace, which the game names in a using but calls nothing from.
namespace UnityEngine.Sprites
{
    public static class DataUtility { }
}
