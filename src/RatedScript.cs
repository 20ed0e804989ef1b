/*
 * Reveals a gift image, then on thanks credits 30 to the stored money and removes this panel.
 */
using UnityEngine;

public class RatedScript : MonoBehaviour {

	public GameObject GiftOpenImg;

	void Start () {
	
	}
	
	public void OpenGiftButton () {
		GiftOpenImg.SetActive (true);
	}

	public void DailyGift_ThankYouButton () {
		// Destroy takes effect at the end of the frame, so the lines below still run.
		Destroy (gameObject);
		int GiftAmount = 30;
		GameObject.Find ("Manager").GetComponent<ManagerScript> ().AddMoneyAnim (GiftAmount);
		PlayerPrefs.SetInt ("Money", PlayerPrefs.GetInt ("Money", 0) + GiftAmount);
	}


}
