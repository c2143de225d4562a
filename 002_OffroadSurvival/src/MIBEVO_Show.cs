using System;
using Heyzap;

/// <summary>
/// Shows Heyzap ads started by MIBEVO_Init and reports how a rewarded ad ended.
/// </summary>
public class MIBEVO_Show : Singleton<MIBEVO_Show>
{
    public static event Action IncentivizedComplited;
    public static event Action IncentivizedIncomplited;

    void Awake()
    {
        HZIncentivizedAd.SetDisplayListener(OnIncentivizedState);
        HZIncentivizedAd.Fetch();
    }

    public void ShowNow()
    {
        HZInterstitialAd.Show();
    }

    /// <summary>
    /// With no rewarded ad fetched yet, the ad counts as not watched.
    /// </summary>
    public void ShowIncentivized()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
        else
        {
            HZIncentivizedAd.Fetch();
            if (IncentivizedIncomplited != null) IncentivizedIncomplited();
        }
    }

    private void OnIncentivizedState(string state, string tag)
    {
        if (state == "incentivized_result_complete" && IncentivizedComplited != null)
        {
            IncentivizedComplited();
        }
        else if (state == "incentivized_result_incomplete" && IncentivizedIncomplited != null)
        {
            IncentivizedIncomplited();
        }
        else if (state == "hide")
        {
            HZIncentivizedAd.Fetch();
        }
    }
}
