/*
 * Once a second, destroys this object when it is farther than Dist from the player; the coroutine
 * restarts itself after each check.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class FieldNumberScript : MonoBehaviour {



    // Use this for initialization

    public Transform Player;

    public float Dist;

    void Start () {

        StartCoroutine (ChkDist ());

    }



  

    IEnumerator ChkDist(){

        yield return new WaitForSeconds (1f);

        // With no player assigned, the check is skipped but polling continues.
        if (Player != null) {

            if (Vector3.Distance (Player.position, transform.position) > Dist) {

                Destroy (gameObject);

            }

        }

        StartCoroutine (ChkDist ());

    }

}
