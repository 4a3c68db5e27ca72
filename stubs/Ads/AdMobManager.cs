// Stand-in for the ad service (not its code): a plain component that only says an ad was shown.
using UnityEngine;

public class AdMobManager : MonoBehaviour
{
    // Set by the game to ask for an interstitial ad.
    public bool showInterstitialAd;

    void Update()
    {
        if (showInterstitialAd)
        {
            Debug.Log("[ads] an interstitial ad was shown");
            showInterstitialAd = false;
        }
    }
}
