/*
 * A static front end gates interstitial ads behind an enabled flag, counts show attempts, records
 * when an ad was last shown and notifies subscribers on show and hide. Work is forwarded to a
 * platform object. The base platform never shows anything, while the AdMob subclass keeps a
 * standard ad and a quit ad, creating and loading each on demand. The platform is only created in
 * the Enabled setter, so Enabled must be set to true before any call has an effect.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using UnityEngine;


public static class Adverts
{
    private static AdvertPlatform platform;

    private static float lastInterstitialTime = 0f;
    private static int interstitialCount = 0;

    private static List<Action> onShowInterstitial = new List<Action>();
    private static List<Action> onHideInterstitial = new List<Action>();

    private static bool enabled = true;

	/// <summary>
	/// Handlers live in a plain list, so the same handler can be added twice. Remove deletes every
	/// copy, scanning backwards so that RemoveAt does not skip the entries that follow.
	/// </summary>
	public static event Action OnShowInterstitial
	{
		add
		{
			Adverts.onShowInterstitial.Add (value);
		}
		remove
		{
			for (int i = Adverts.onShowInterstitial.Count - 1; i >= 0; i--) {
				if (Adverts.onShowInterstitial [i] == value) {
					Adverts.onShowInterstitial.RemoveAt (i);
				}
			}
		}
	}

	public static event Action OnHideInterstitial
	{
		add
		{
			Adverts.onHideInterstitial.Add (value);
		}
		remove
		{
			for (int i = Adverts.onHideInterstitial.Count - 1; i >= 0; i--) {
				if (Adverts.onHideInterstitial [i] == value) {
					Adverts.onHideInterstitial.RemoveAt (i);
				}
			}
		}
	}

    public static bool InterstitialReady
    {
        get { return platform != null ? platform.InterstitialReady : false; }
    }

    static public bool Enabled
    {
        get
        {
            return enabled;
        }

        set
        {
            // Only a change from true to false hides the current ad. Each assignment of true
            // builds a new AdvertAdMob platform.
            if (enabled != value && !value) {
                if (platform != null) platform.HideInterstitial();
            }

            enabled = value;

            if (enabled) {
                platform = new AdvertAdMob();
            }
        }
    }

    static public float TimeSinceInterstitial
    {
        // Uses realtimeSinceStartup, which ignores time scale. Before the first show this is the
        // time since startup, because lastInterstitialTime starts at 0.
        get { return Time.realtimeSinceStartup - lastInterstitialTime; }
    }

    static public int InterstitialCount
    {
        get { return interstitialCount; }
    }

    static public bool ShowInterstitial(AdvertPlatform.InterstitialType type)
    {
        bool shown = false;

        if (Adverts.Enabled && platform != null)
        {
            // The count rises on every attempt, shown or not. For example, three calls with no ad
            // loaded leave InterstitialCount at 3 and the timer unchanged.
            interstitialCount++;
            shown = platform.ShowInterstitial(type);

            if (shown)
            {
                lastInterstitialTime = Time.realtimeSinceStartup;

                // Subscribers run synchronously, and only after a successful show.
                foreach (Action action in onShowInterstitial)
                {
                    if (action != null) action();
                }
            }
        }

        return shown;
    }

    static public void PreloadInterstitial()
    {
        if (Adverts.Enabled && platform != null) platform.PreloadInterstitial();
    }

    static public void HideInterstitial()
    {
        if (Adverts.Enabled && platform != null) {
            platform.HideInterstitial();

            // Hide subscribers fire whenever ads are enabled and a platform exists, whether or not
            // an ad was visible.
            foreach (Action action in onHideInterstitial) {
                if (action != null) action();
            }
        }
    }
}



//===============================================================================================================


public class AdvertPlatform
{
    /// <summary>
    /// In AdvertAdMob, Load and Standard both use the standard ad; only Quit selects the separate
    /// quit ad.
    /// </summary>
    public enum InterstitialType
    {
        Load = 0,
        Standard = 1,
        Quit = 2
    }

    public virtual bool InterstitialReady
    {
        get { return false; }
    }

    public virtual bool ShowInterstitial(InterstitialType type) 
    {
        return false;
    }

    public virtual void HideInterstitial() { }

    public virtual void PreloadInterstitial() { }
}



//===============================================================================================================




public class AdvertAdMob : AdvertPlatform
{
    private InterstitialAd interstitialAd;
    private InterstitialAd interstitialAdQuit;

    private string interstitialUnitIdStandard = "ca-app-pub-0000000000000000/0000000000";
    private string interstitialUnitIdQuit = "ca-app-pub-0000000000000000/1111111111";

    private bool interstitialReady = false;

    /// <summary>
    /// Readiness reflects only the standard ad; the quit ad is not checked.
    /// </summary>
    public override bool InterstitialReady
    {
        get { return interstitialAd != null ? interstitialAd.IsLoaded() : false; }
    }

    public override bool ShowInterstitial(InterstitialType type)
    {
        bool shown = false;
        if (type == InterstitialType.Quit)
        {
            // A quit ad created here has only just started loading, so this call may show nothing.
            if (interstitialAdQuit == null)
            {
                interstitialAdQuit = CreateInterstitial(interstitialUnitIdQuit);
            }
            if (interstitialAdQuit.IsLoaded())
            {
                interstitialAdQuit.Show();
                shown = true;
            }
        }
        else
        {
            if (interstitialAd != null && interstitialAd.IsLoaded())
            {
                interstitialAd.Show();
                shown = true;
                // Clearing the reference makes the next PreloadInterstitial create and load a
                // fresh standard ad.
                interstitialAd = null;
            }
        }

        return shown;
    }

    public override void PreloadInterstitial()
    {
        // Each ad is created only when its slot is empty, so repeated preloads do not start
        // duplicate requests.
        if (interstitialAd == null)
        {
            interstitialAd = CreateInterstitial(interstitialUnitIdStandard);
        }
        if (interstitialAdQuit == null)
        {
            interstitialAdQuit = CreateInterstitial(interstitialUnitIdQuit);
        }
    }

    InterstitialAd CreateInterstitial(string adUnit)
    {
        InterstitialAd interstitial = new InterstitialAd(adUnit);
        interstitial.SetInAppPurchaseProcessor(new StoreIAPListener());

        // Load an interstitial ad
        interstitial.LoadAd(new AdRequest.Builder().Build());

        return interstitial;
    }
	

    public override void HideInterstitial()
    {
        // Only the standard ad is destroyed; the quit ad is kept.
        if (interstitialAd != null)
        {
            interstitialReady = false;
            interstitialAd.Destroy();
            interstitialAd = null;
        }
    }
}
