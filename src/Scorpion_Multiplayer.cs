/*
 * Networked boss. On the owning client it picks a random living player as its target, spins, and
 * faces that target. Every SummonTime seconds, while its sprite is rendered, it retargets and
 * requests a network-created poison at each mouth through creation function 16. That function
 * passes spawn position, a velocity along the mouth's right scaled by ZV, and the target position.
 * Remote copies skip all of this.
 */
using System.Collections;
using System.Collections.Generic;
using TNet;
using UnityEngine;

public class Scorpion_Multiplayer : TNBehaviour
{
    public float RotateSpeed;
    public float ZV;
    public float SummonTime;
    public float MyForce;

    public float ttl;
    private Rigidbody2D rb;
    public Transform PlayerTransform;
    public GameObject[] mouths;
    public GameObject Poison;
    private ManageMultiplayer mgr;
    private bool Me;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        Me = tno.isMine;
        if (tno.isMine)
        {
            // Only the owner looks up the manager, so mgr stays unset on remote copies.
            mgr = GameObject.FindGameObjectWithTag("Local_Manager").GetComponent<ManageMultiplayer>();
            PlayerTransform = mgr.AlivePlayers[Random.Range(0, mgr.AlivePlayers.Length)].transform;
            rb.angularVelocity = RotateSpeed;
            StartCoroutine(Summon());
        }

    }

    IEnumerator Summon()
    {
        yield return new WaitForSeconds(SummonTime);
        // Volleys fire only while a camera is rendering the sprite.
        if (GetComponent<SpriteRenderer>().isVisible)
        {
            // Retargets a random living player for each volley.
            PlayerTransform = mgr.AlivePlayers[Random.Range(0, mgr.AlivePlayers.Length)].transform;
            // A destroyed player compares equal to null, and then the volley is skipped.
            if (PlayerTransform != null)
            {
                foreach (GameObject mouth in mouths)
                {
                    if (PlayerTransform != null)
                    {
                        // 16 selects the creation function below. The trailing values must match
                        // its parameters after the prefab, in order and type: position, Vector2
                        // velocity and Vector3 target.
                        TNManager.Instantiate(0, 16, Poison.name, false, mouth.transform.position, (Vector2)mouth.transform.right * ZV, PlayerTransform.position);

                    }
                    else
                        TNManager.Instantiate(0, 16, Poison.name, false, mouth.transform.position, (Vector2)mouth.transform.right * ZV, Vector3.zero);
                }
            }

        }
        StartCoroutine(Summon());
    }
    void Update()
    {
        // Only the owner turns to face its target, while that target is there.
        if (Me && PlayerTransform != null)
        {
            Vector3 difference = PlayerTransform.position - transform.position;
            difference.Normalize();
            float rotz = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
            Quaternion WantedRot = Quaternion.Euler(0, 0, rotz - 90);
            // Closes the fraction ttl of the turn each frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, WantedRot, ttl);
        }

    }

    private void OnDestroy()
    {

    }


    /// <summary>
    /// Runs on every client for creation id 16. It places the poison, gives it its start velocity
    /// and hands Poison_Multiplayer the target point for homing.
    /// </summary>
    [RCC(16)]
    private static GameObject EnemyObjectPoison(GameObject prefab, Vector3 pos, Vector2 vel, Vector3 PlayerPos)
    {
        GameObject go = UnityTools.Instantiate(prefab);
        go.transform.position = pos;
        go.GetComponent<Rigidbody2D>().velocity = vel;
        go.GetComponent<Poison_Multiplayer>().PlayerTransform = PlayerPos;
        return go;

    }
}
