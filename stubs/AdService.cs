// Stand-in for the ad service, which can't be had here: it prints each ad it is asked to show or hide
// and keeps the list, and a rewarded video that it shows plays to its end at once and gives its reward.
using System;
using System.Collections.Generic;

public static class AdService
{
    public static readonly List<string> Requests = new List<string>();

    /// <summary>Called when a rewarded video has played to its end.</summary>
    public static Action onRewarded;

    public static void Request(string ad)
    {
        Requests.Add(ad);
        Console.WriteLine("[ad] " + ad);
    }

    public static void ShowRewardedVideo()
    {
        Request("rewarded video");
        onRewarded?.Invoke();
    }
}
