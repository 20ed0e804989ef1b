/*
 * Runs an enemy's lifetime: a coroutine clears JustSpawn after 0.1 s, and ten seconds later sets
 * reduce, so Update shrinks the object until destroyed; a boss also drops a random pickup carrying
 * its velocity. Separately, Update destroys the enemy once its sprite, after first being seen, is
 * no longer visible to any camera.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class EnemyScript : MonoBehaviour {

    public bool JustSpawn = true;



    public bool reduce;



    public bool Boss;

    private bool Shown;

    // Use this for initialization

    void Start () {

        StartCoroutine (reduceAndDestroy ());

    }



    IEnumerator reduceAndDestroy(){

        yield return new WaitForSeconds (0.1f);

        JustSpawn = false;

        yield return new WaitForSeconds (10f);

        reduce = true;

        if (Boss) {

            rb = GetComponent<Rigidbody2D> ();

            GameObject pickup = Instantiate (Pickups [Random.Range (0, Pickups.Length)], transform.position, Quaternion.identity);

            pickup.GetComponent<Rigidbody2D> ().velocity = rb.velocity;

        }

    }

    // Update is called once per frame

    public GameObject[] Pickups;

    Rigidbody2D rb;

    void Update () {

        if (reduce) {

            // Each frame keeps 0.905 of the scale (1 - 0.1 × 0.95), e.g. 1 becomes 0.905.
            transform.localScale = Vector3.Lerp (transform.localScale, transform.localScale * 0.05f, 0.1f);

            if (transform.localScale.magnitude < 0.1f) {

                Destroy (gameObject);

            }

        }





        // Off-screen removal applies only after the sprite was visible once, so enemies spawned
        // outside view survive.
        if (!Shown) {

            if (GetComponent<SpriteRenderer> ().isVisible) {

                Shown = true;

            }

        } else {

            if (!GetComponent<SpriteRenderer> ().isVisible) {

                Destroy (gameObject);

            }

        }

    }

}
