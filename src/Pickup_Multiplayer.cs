/*
 * Runs a spinning networked pickup whose owning client sends its position and velocity to the
 * others UPS times a second. A client whose player touches it broadcasts TakenPickup to all. Type
 * selects the effect: a shock wave, a stopper wave, six seconds of slow motion, shields for every
 * living player, or a respawn handled by the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TNet;

public class Pickup_Multiplayer : TNBehaviour {

	public float UPS;

	public int Type;

	private Rigidbody2D rb;

	public GameObject ShockWave_Prefab;
	public GameObject StopperWave_Prefab;
	public GameObject Shield_Prefab;

	private bool taken;

	void Start () {
        rb = GetComponent<Rigidbody2D>();

        rb.angularVelocity = 250;

		// Only the owner syncs, as the player, enemies and poison do.
		if(tno.isMine) StartCoroutine(SyncClock());
	}

	IEnumerator SyncClock(){
		// 1/UPS is the interval in seconds, so UPS 10 sends every 0.1 seconds.
		yield return new WaitForSeconds(1/UPS);

		tno.Send(7, Target.Others, (Vector2)transform.position, rb.velocity);

		StartCoroutine(SyncClock());
	}

	[RFC(7)]
	public void PositionSyncPickup(Vector2 pos, Vector2 vel){
		transform.position = pos;
        rb.velocity = vel;
	}

	void OnTriggerEnter2D(Collider2D col){
		// taken only stops this client from sending twice.
		if(col.tag == "MP_Player" && taken == false){
			tno.Send("TakenPickup", Target.All, Type);
			taken = true;
		}
	}

	[RFC]
	public void TakenPickup(int typ){
		// Every client applies the effect to its own copy; types outside 1 to 5 do nothing and
		// leave the pickup in place.
		switch(typ){
		  case 1:
			Instantiate(ShockWave_Prefab, transform.position, Quaternion.identity);
			Destroy(gameObject);
			break;
		  case 2:
			Instantiate(StopperWave_Prefab, transform.position, Quaternion.identity);
			Destroy(gameObject);
			break;
		  case 3:
			// Type 3 keeps the object alive, hidden and with its trigger off, until SlowMow
			// finishes and destroys it.
			StartCoroutine(SlowMow(6f));
			break;
		  case 4:
		    CreateShield();
			Destroy(gameObject);
			break;
		  case 5:
		    RespawnEveryone();
			Destroy(gameObject);
			break;
		}
	}

	void RespawnEveryone(){
		GameObject.FindGameObjectWithTag("Local_Manager").GetComponent<ManageMultiplayer>().TookRespawnPowerUp();

	}

	void CreateShield(){
		Debug.Log("CreateShield()");
		ManageMultiplayer mng = GameObject.FindGameObjectWithTag("Local_Manager").GetComponent<ManageMultiplayer>();

		foreach (var item in mng.AlivePlayers)
		{
			GameObject shield = Instantiate(Shield_Prefab, item.transform.position , Quaternion.identity);
			shield.GetComponent<ShieldScript>().MultiplayerMode = true;
			shield.GetComponent<ShieldScript>().Player = item;
		}
	}




	IEnumerator SlowMow (float slowMowTime){

        // fixedDeltaTime is scaled with timeScale so physics keeps the same number of steps per
        // game second; e.g. timeScale 0.5 gives a 0.01-second step. WaitForSeconds counts scaled
        // time, so the 6-second wait lasts about 12 real seconds. The end sets 1 and 0.02 outright
        // rather than undoing the halving.
        Time.timeScale /= 2;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
		GetComponentInChildren<CircleCollider2D>().enabled = false;
		GetComponent<SpriteRenderer>().enabled = false;
		transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

		GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 0.5f;

		Camera.main.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().enabled = true;
		
		yield return new WaitForSeconds(slowMowTime);
		Camera.main.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().enabled = false;
		GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 1f;
        Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02f;
		Destroy(gameObject);
	}

}
