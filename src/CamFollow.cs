using UnityEngine;

public class CamFollow : MonoBehaviour {

	public GameObject Player;
	public float ttl;

	// Update is called once per frame
	void Update () {
		// Keeps the camera depth; ttl is a per-frame fraction, clamped to 0..1.
		transform.position = Vector3.Lerp(transform.position, new Vector3(Player.transform.position.x, Player.transform.position.y, transform.position.z), ttl);
	}
}
