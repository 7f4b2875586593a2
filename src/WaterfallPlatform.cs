/*
 * Combines ad platforms in priority order. Readiness is true if any platform is ready, showing
 * uses the first ready platform, and preloading asks every platform.
 */
using UnityEngine;

public class WaterfallPlatform : AdvertPlatform { 

	AdvertPlatform[] platforms;
	public WaterfallPlatform(params AdvertPlatform[] platforms){
		this.platforms = platforms;
	}

	public override bool InterstitialReady{
		get{
			foreach (AdvertPlatform ap in platforms) {
				if(ap.InterstitialReady){
					return true;
				}
			}
			return false;
		}
	}

	public override bool ShowInterstitial(InterstitialType type){
		foreach (AdvertPlatform ap in platforms) {
			if(ap.InterstitialReady){
				Debug.Log("Showing Advert for: " + ap.GetType().Name);
				// Returns this platform's result without trying later platforms if it fails.
				return ap.ShowInterstitial(type);
			}
		}
		return false;
	}

	public override void PreloadInterstitial(){
		foreach (AdvertPlatform ap in platforms) {
			ap.PreloadInterstitial();
		}
	}
}
