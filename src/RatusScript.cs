/*
 * Stores that the player rated, opens the store page built from this app's bundle identifier, and
 * half a second later swaps this panel for the thank-you object.
 */
using UnityEngine;
using System.Collections;

public class RatusScript : MonoBehaviour {

    public GameObject RatedObj;

	public void RateUsButton () {
		PlayerPrefs.SetInt ("Rated", 1);

        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);

        Debug.Log (System.DateTime.Today);
        StartCoroutine(RatedShow());
    }

    IEnumerator RatedShow () {
        yield return new WaitForSeconds (0.5f);
        RatedObj.SetActive (true);
        Destroy(gameObject);
    }

    public void CloseButton () {
        Destroy (gameObject);
    }
}
