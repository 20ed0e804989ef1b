/*
 * Records one opinion vote: any choice swaps the four buttons and the description for a thank-you
 * text and an OK button. Choice 4 opens EmailUrl, and any other choice sends an analytics event
 * carrying its number.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class UserOpenionScript : MonoBehaviour {

    public GameObject DiscriptionText;
    public GameObject SubmittedText;
    public GameObject OkayBtn;
    public GameObject btn1,btn2,btn3,btn4;

    public string EmailUrl;

	public void _Btn_Openion (int Openion_Number) {

        DiscriptionText.SetActive(false);
        SubmittedText.SetActive(true);
        OkayBtn.SetActive(true);

        btn1.SetActive(false);
        btn2.SetActive(false);
        btn3.SetActive(false);
        btn4.SetActive(false);

        if (Openion_Number == 4) {
            Application.OpenURL(EmailUrl);
        }
        else {
            string eventName = "UserOpenion";

            var eventData = new Dictionary<string, object>();
            // Every choice except 4 arrives under the same event name and is told apart only by
            // Voted_For.
            eventData.Add("Voted_For", Openion_Number);

            Analytics.CustomEvent(eventName, eventData);
        }

	}

    public void _Close_Btn () {
        Destroy(gameObject);
    }
}
