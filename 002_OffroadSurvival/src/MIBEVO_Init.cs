/*
 * Starts the Heyzap ad SDK in Awake, opens its mediation test suite when test_ads is set, grants
 * GDPR consent and turns on debug logs.
 */
using UnityEngine;

public class MIBEVO_Init : MonoBehaviour
{
    public bool test_ads;
    void Awake()
    {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
        if (test_ads == true) Heyzap.HeyzapAds.ShowMediationTestSuite();
        Heyzap.HeyzapAds.SetGdprConsent(true);
        Heyzap.HeyzapAds.ShowDebugLogs();
    }
    
}
