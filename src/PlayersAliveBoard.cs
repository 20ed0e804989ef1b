/*
 * Colours the child images as a players-alive board, with one slot per player counted as
 * TNManager.players.Count + 1, and clears the remaining slots. AlivePlayerRefresh lists alive
 * slots first, then fallen ones. Both refreshes copy each living player's mask sprite onto its
 * slot.
 */
using UnityEngine;
using TNet;

public class PlayersAliveBoard : MonoBehaviour {

	public Color AliveCol;

	public Color DeadCol;

	public ManageMultiplayer mng;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void FirstRefresh(){
		for (int a = 0; a < transform.childCount; a++)
		{
			// e.g. two other players give three visible slots.
			if(a < TNManager.players.Count + 1){
				transform.GetChild(a).GetComponent<UnityEngine.UI.Image>().color = AliveCol;
			}else{
				transform.GetChild(a).GetComponent<UnityEngine.UI.Image>().color = Color.clear;
			}
		}
		setMod();
	}

	public void AlivePlayerRefresh(){
		for (int a = 0; a < transform.childCount; a++)
		{
			// The first slots hold the players still alive, then one for each fallen player.
			if(a < mng.AlivePlayers.Length){
				transform.GetChild(a).GetComponent<UnityEngine.UI.Image>().color = AliveCol;
			}else if(a < TNManager.players.Count + 1){
				transform.GetChild(a).GetComponent<UnityEngine.UI.Image>().color = DeadCol;
			}else{
				transform.GetChild(a).GetComponent<UnityEngine.UI.Image>().color = Color.clear;
			}
		}
		setMod();
	}

	void setMod(){
		// There must be at least as many children as alive players, and slots past them keep
		// whatever sprite they had.
		for (int a = 0; a < mng.AlivePlayers.Length ; a++)
		{
			transform.GetChild(a).GetComponent<UnityEngine.UI.Image>().sprite = mng.AlivePlayers[a].GetComponent<PlayerScript_Multiplayer>().PlayerMask.GetComponent<SpriteRenderer>().sprite;
		}
	}
}
