/*
 * Grows the object evenly by IncrementSpeed units per second on every axis until it is destroyed
 * after DestroyTime seconds.
 */
using UnityEngine;

public class ShockOut : MonoBehaviour {

	public float IncrementSpeed;
	public float DestroyTime;
	bool started;
	void Start () {
		Destroy (gameObject, DestroyTime);
	}
	
	// Update is called once per frame
	void Update () {

		transform.localScale += new Vector3 (1, 1, 1) * IncrementSpeed * Time.deltaTime;
	}
}
