/*
 * Lets the player edit the name stored under MP_PlayerName, whose default is Noobie, and saving an
 * empty field stores Noobie again. Done saves and loads ConnectionScene at once, while Cancel
 * loads it without saving, after a fade trigger and a 0.35-second wait.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TNet;

public class NameChangeScript : MonoBehaviour {

	public InputField NameField;

	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetString("MP_PlayerName","Noobie") != "Noobie"){
			NameField.text = PlayerPrefs.GetString("MP_PlayerName","Noobie");
		}
	}

	public void _Btn_Done(){
		if(NameField.text == string.Empty){
			PlayerPrefs.SetString("MP_PlayerName", "Noobie");
		}else{
			PlayerPrefs.SetString("MP_PlayerName", NameField.text);
		}

		Application.LoadLevel("ConnectionScene");
	}

	public void _Btn_Cancel(){
		StartCoroutine(RplayWait("ConnectionScene"));
	}

	IEnumerator RplayWait(string LoadLevelName){
        GameObject.Find("Fader").GetComponent<Animator>().SetBool("FI",true);

		yield return new WaitForSeconds(0.35f);

		Application.LoadLevel(LoadLevelName);
	}
}
