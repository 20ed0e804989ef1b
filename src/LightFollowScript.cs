using UnityEngine;



public class LightFollowScript : MonoBehaviour {



    // Use this for initialization

    public Transform Player;

    void Start () {

		

	}

	

	// Update is called once per frame

	void Update () {

        // Keeps the light's own z so only x and y track the player.
        transform.position = new Vector3 (Player.position.x, Player.position.y, transform.position.z);

	}

}
