/*
 * Stand-in for the ad plugin (ad services are not rebuilt): it shows no ad and prints one line for
 * each call. An interstitial that it was asked to load reports itself loaded on the next frame,
 * through InterstitialLoaded.
 */
using System;
using UnityEngine;

public class AdmobAd
{
	public enum BannerAdType { SMART_BANNER }

	public enum AdLayout { TOP, BOTTOM }

	static AdmobAd instance;
	InterstitialLoader loader;

	public event Action InterstitialLoaded;

	public static AdmobAd Instance()
	{
		if (instance == null)
			instance = new AdmobAd();
		return instance;
	}

	public void LoadBannerAd(BannerAdType type, AdLayout layout, bool hide) { Print("LoadBannerAd " + type + " " + layout + " hide " + hide); }

	public void RepositionBannerAd(AdLayout layout) { Print("RepositionBannerAd " + layout); }

	public void ShowBannerAd() { Print("ShowBannerAd"); }

	public void RefreshBannerAd() { Print("RefreshBannerAd"); }

	public void LoadInterstitialAd(bool hide)
	{
		Print("LoadInterstitialAd hide " + hide);
		if (!loader)
			loader = new GameObject("AdmobAd").AddComponent<InterstitialLoader>();
		loader.askedInFrame = Time.frameCount;
	}

	public void ShowInterstitialAd() { Print("ShowInterstitialAd"); }

	static void Print(string call) { Console.WriteLine("AdmobAd." + call); }

	class InterstitialLoader : MonoBehaviour
	{
		public int askedInFrame = -1;

		void Update()
		{
			if (askedInFrame < 0 || Time.frameCount <= askedInFrame)
				return;
			askedInFrame = -1;
			Print("interstitial loaded");
			if (Instance().InterstitialLoaded != null)
				Instance().InterstitialLoaded();
		}
	}
}
