// Stand-in for the ad service's Unity plug-in: records and logs each banner request, shows no ad.
using System.Collections.Generic;

public class GoogleMobileAdsAPIScript
{
    public static readonly GoogleMobileAdsAPIScript Instance = new GoogleMobileAdsAPIScript();
    public List<string> bannerRequests = new List<string>();

    public void RequestBanner(string unitId)
    {
        bannerRequests.Add(unitId);
        UnityEngine.Debug.Log("ads: banner requested for " + unitId);
    }
}
