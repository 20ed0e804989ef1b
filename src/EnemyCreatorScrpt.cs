/*
 * At start, two remote values are fetched and saved in PlayerPrefs: an ad count and an ad unit
 * string. The string is then applied as the AdId of the AdsManager_MY on adsmgr.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class EnemyCreatorScrpt : MonoBehaviour {

	public GameObject adsmgr;

	public void Awake() {
		DontDestroyOnLoad(this);
		if (FindObjectsOfType(GetType()).Length > 1) {
			Destroy(gameObject);
		}
	}

	public void Start() {
		StartCoroutine (AdsCntGet());
		StartCoroutine (AdsStrGet());
	}

	IEnumerator AdsCntGet() {
		WWW w = new WWW ("https://config.example/adsCount");
		yield return w;
		if (w.error != null) {
			Debug.Log ("Error .. " + w.error);
		} else {
			Debug.Log ("Found ... ==>" + w.text + "<==");
			// A non-numeric body makes int.Parse throw, so the count is not saved.
			int adsCnt = int.Parse (w.text);
			PlayerPrefs.SetInt ("adsCount", adsCnt);
			Debug.Log (adsCnt);
		}
	}

	IEnumerator AdsStrGet() {
		WWW w = new WWW ("https://config.example/adsStr");
		yield return w;
		if (w.error != null) {
			Debug.Log ("Error .. " + w.error);
		} else {
			Debug.Log ("Found ... ==>" + w.text + "<==");
			PlayerPrefs.SetString ("adsStr", w.text);
			// The key was just written, so the default is not used here; the new AdId affects only
			// ads created by later LoadAnAd calls.
			adsmgr.GetComponent<AdsManager_MY> ().AdId = PlayerPrefs.GetString ("adsStr", "YOUR_AD_UNIT_ID");
		}
	}
}
