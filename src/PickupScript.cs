/*
 * Handles a spinning pickup that lasts 25 seconds and acts when a Player-tagged collider touches
 * it. Types 1, 2 and 4 spawn a shock wave, stopper wave or shield and remove the pickup. Type 3
 * starts a slow-motion coroutine that halves game speed, lowers music pitch and turns on motion
 * blur for six game seconds, then restores them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PickupScript : MonoBehaviour
{
    public int Type;
    public GameObject ShockWave_Prefab;
    public GameObject StopperWave_Prefab;
    public GameObject Shield_Prefab;
    Rigidbody2D rb;

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Self-destructs after 25 seconds if it is never collected.
        Destroy(gameObject, 25);
        rb.angularVelocity = 250;


    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {

            // Any Type other than 1 to 4 does nothing, and the pickup stays.
            switch (Type)
            {
                case 1:
                    Instantiate(ShockWave_Prefab, transform.position, Quaternion.identity);
                    Destroy(gameObject);
                    break;
                case 2:
                    Instantiate(StopperWave_Prefab, transform.position, Quaternion.identity);
                    Destroy(gameObject);
                    break;
                case 3:
                    // Slow motion hides the object and stops its collisions; its coroutine runs on
                    // the music player, so the 25 s self-destruct can't end it before time is back.
                    GameObject.Find("MusicPlayer").GetComponent<MusicManager>().StartCoroutine(SlowMow(6f));
                    break;
                case 4:
                    Instantiate(Shield_Prefab, transform.position, Quaternion.identity);
                    Destroy(gameObject);
                    break;
            }
        }
    }
    IEnumerator SlowMow(float slowMowTime)
    {
        // Halves the current scale, so a second slow motion during the first would make it quarter
        // speed.
        Time.timeScale /= 2;
        // Scales the physics step with time so the number of physics steps per game second stays
        // the same.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        GetComponentInChildren<CircleCollider2D>().enabled = false;

        GetComponent<SpriteRenderer>().enabled = false;
        transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

        GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 0.5f;

        Camera.main.GetComponent<MotionBlur>().enabled = true;


        // WaitForSeconds counts scaled time, so at timeScale 0.5 these 6 seconds last about 12
        // real seconds.
        yield return new WaitForSeconds(slowMowTime);

        Camera.main.GetComponent<MotionBlur>().enabled = false;
        GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 1;

        // Sets time directly to 1 and the step to 0.02 rather than back to their earlier values.
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        // A destroyed Unity object compares equal to null, so this skips Destroy when the
        // 25-second timer already removed the pickup.
        if (this != null) Destroy(gameObject);
    }

}
