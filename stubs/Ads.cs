// Stand-ins for the two ad SDKs that CarMain calls: nothing is fetched or shown, each call prints
// one line on standard output so that a run tells when the game asks for an ad.
using System;
using UnityEngine;

public static class HeyzapAds
{
	public const int FLAG_NO_OPTIONS = 0;
	public static void start(string publisherId, int flags) => Console.WriteLine("ad: heyzap started");
}

public static class HZInterstitialAd
{
	public static void show() => Console.WriteLine("ad: heyzap interstitial shown");
}

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
	public static void RequestInterstitial() => Console.WriteLine("ad: google interstitial requested");
	public static void ShowInterstitial() => Console.WriteLine("ad: google interstitial shown");
}
