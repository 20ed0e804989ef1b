/*
 * Keeps one interstitial ad alive across scenes and requests it at start. A half-second polling
 * loop shows the ad and grants a shop reward whenever ShowAdToken is set and the ad has loaded.
 * Shop code calls loadAdFromShop to get the same show-and-reward result at once, or a fresh
 * request if nothing is ready.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;

public class AdsManager_MY : MonoBehaviour {
	public static bool VideoRequested = false; 

	public string AdId = "YOUR_AD_UNIT_ID"; 

	private InterstitialAd interstitial;
	public bool ShowAdToken = false;

	public ShopManager shopManager;

	void Start() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		LoadAnAd ();
		StartCoroutine (showWhenLoaded ());
	}

	public void Awake() {
		DontDestroyOnLoad(this);
		// The count includes this object, so a result above one means an earlier copy exists and
		// this newer one removes itself.
		if (FindObjectsOfType(GetType()).Length > 1) {
			Destroy(gameObject);
		}
	}
	
	public void LoadAnAd() {
		// The old ad is released before its replacement is created.
		if (interstitial != null) interstitial.Destroy();
		interstitial = new InterstitialAd(AdId);
		
		AdRequest request = new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")       // Simulator.
			.AddTestDevice("YOUR_TEST_DEVICE_ID")  // My test device.
				.Build();
		interstitial.LoadAd(request);
	}

	public bool ShowAnAd() {
		if (interstitial.IsLoaded ()) {
			interstitial.Show ();
			return true;
		} else {
			return false;
		}
	}

	public void loadAdFromShop() {
		if (interstitial.IsLoaded ()) {
			interstitial.Show ();
			shopManager.RecieveReward ();
		} else {
			LoadAnAd ();
		}
	}

	IEnumerator showWhenLoaded() {
		yield return new WaitForSeconds (0.5f);
		if (ShowAdToken && interstitial.IsLoaded ()) {
			interstitial.Show ();
			shopManager.RecieveReward ();
		}
		// Restarting itself makes the check repeat every 0.5 seconds for the object's lifetime.
		StartCoroutine (showWhenLoaded ());
	}
}
