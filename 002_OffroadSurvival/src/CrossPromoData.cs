/// <summary>
/// Holds one static flag, false at launch, that any script can read or set.
/// </summary>
public static class CrossPromoData
{
    public static bool isCrossShowed = false;
}
