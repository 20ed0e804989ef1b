/*
 * Keeps a spinning shield on the player for ten seconds, then plays its disable animation and
 * removes it. When the player's script has glow set, both child sprites turn white.
 */
using UnityEngine;
using System.Collections;

public class ShieldScript : MonoBehaviour {

	public GameObject Player;
	public float rotationSpeed;
	bool dead;
    public bool MultiplayerMode = false;

	Rigidbody2D rb;
	void Start () {
        if (!MultiplayerMode)
        {
            Player = GameObject.FindGameObjectWithTag("Player");
            if (Player.GetComponent<PlayerScript>().glow)
            {
                transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
                transform.GetChild(1).GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
        else {
            if (Player.GetComponent<PlayerScript_Multiplayer>().glow)
            {
                transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
                transform.GetChild(1).GetComponent<SpriteRenderer>().color = Color.white;
            }
        }

		rb = GetComponent<Rigidbody2D>();

		StartCoroutine (DestroyShield());

	}
	
	IEnumerator DestroyShield () {
		yield return new WaitForSeconds (10);

		GetComponent<Animator>().SetTrigger ("ShieldDisable");

		yield return new WaitForSeconds (0.6f);
		Destroy (gameObject);
	}

	void FixedUpdate () {
		rb.angularVelocity = rotationSpeed;

		if (Player != null) {

			Vector3 target = Player.transform.position;
			// Velocity is the offset times 50; with the default 0.02 s physics step, one step
			// covers the whole gap, so a 0.1 unit gap moves at 5 units per second.
			rb.velocity = (target - transform.position) * 50;
		

		} else if (! dead) {
			// Once the player is gone the velocity is halved a single time; dead stops it
			// repeating, and the shield then drifts.
			rb.velocity = rb.velocity / 2;
			dead = true;
		}



	}

}
