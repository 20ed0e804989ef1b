/*
 * Every freq seconds, moves the object to a random local x and y between 0 and Amp, keeping z at
 * 1.
 */
using UnityEngine;
using System.Collections;

public class TrailMove : MonoBehaviour {
	public float Amp, freq;
	// Use this for initialization
	void Start () {
		StartCoroutine (TrailVib ());
	}

	IEnumerator TrailVib () {
		transform.localPosition = new Vector3 (Random.value * Amp,Random.value * Amp,1);
		yield return new WaitForSeconds (freq);
		StartCoroutine (TrailVib ());
	}

}
