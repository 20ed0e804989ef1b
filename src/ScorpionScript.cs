/*
 * Turns a scorpion toward the player, fires poison from each mouth every SummonTime seconds while
 * it is on screen, and drops a random pickup when destroyed. Summon starts itself again at its
 * end, so the volleys repeat for the object's whole life.
 */
using UnityEngine;
using System.Collections;

public class ScorpionScript : MonoBehaviour {

	public float RotateSpeed;
	public float ZV;
	public float SummonTime;
	public float MyForce;
	public float ttl;

	private Rigidbody2D rb;

	public Transform PlayerTransform;

	public GameObject[] mouths;
	public GameObject Poison;
	public GameObject[] Pickups;


	void Start () {

		PlayerTransform = GameObject.FindGameObjectWithTag ("Player").transform;

		rb = GetComponent<Rigidbody2D>();

		rb.angularVelocity = RotateSpeed;

		StartCoroutine (Summon());
	}
	
	IEnumerator Summon () {
		yield return new WaitForSeconds (SummonTime);

		// isVisible is true only while some camera renders the sprite, so a scorpion off screen
		// skips the volley but keeps its timer running.
		if (GetComponent<SpriteRenderer>().isVisible) {
			foreach (GameObject Mouth in mouths) {
				GameObject poison = Instantiate (Poison, Mouth.transform.position, Quaternion.identity);
                // Each shot leaves along its mouth's local up axis at speed ZV.
                poison.GetComponent<Rigidbody2D>().velocity = Mouth.transform.up * ZV;
                if (PlayerTransform != null)
                {
                    poison.GetComponent<PoisonScript>().PlayerTransform = PlayerTransform;
                }
			}
		}

		StartCoroutine (Summon());

	}

	void Update () {

		// Once the player is gone the scorpion keeps its heading.
		if (PlayerTransform == null) return;
		Vector3 dir = PlayerTransform.position - transform.position;
		dir.Normalize ();
		float rot = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
		// The -90 turns an angle measured from the x axis into a heading for local up: a player
		// straight to the right gives dir (1,0), rot 0 and z -90, so up points right.
		Quaternion rotation  = Quaternion.Euler (0, 0, rot - 90);
		
		// ttl is the fraction of the remaining turn taken each frame.
		transform.rotation = Quaternion.Lerp (transform.rotation, rotation, ttl);

	}

	void OnDestroy () {
		// Drops one random pickup that carries this body's velocity, unless its scene is closing.
		// Pickups must not be empty.
		if (!gameObject.scene.isLoaded) return;
		GameObject pickup = Instantiate (Pickups [Random.Range (0, Pickups.Length)], transform.position, Quaternion.identity);
		pickup.GetComponent<Rigidbody2D> ().velocity = rb.velocity;
	}


}
