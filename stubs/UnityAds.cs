// Stand-in for Unity Ads: no ad service here, so no ad is shown.
using UnityEngine;

public static class UnityAds
{
    public static void ShowDefaultAd() => Debug.Log("An ad was asked for: no ad service here");
}
