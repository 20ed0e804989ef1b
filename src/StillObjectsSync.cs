/*
 * Keeps a physics object in step across a network session, with the host as the authority. When
 * this client first enters a channel, StartFunc runs once. The host then sends pose and velocities
 * UPS times a second. Other clients hide this sprite, detach Cover and apply each received state
 * to the body, while Cover eases toward it every frame.
 */
using System.Collections;
using System.Collections.Generic;
using TNet;
using UnityEngine;

[RequireComponent(typeof(TNObject))]
public class StillObjectsSync : TNBehaviour
{
    public float UPS = 1;
    public float ttl;
    bool Connected;
    bool prevConnected;
    public GameObject Cover;
    Rigidbody2D rb;
    bool Me;
    // Use this for initialization
    void Start()
    {
        // Both flags start false, so the first frame in a channel triggers StartFunc.
        prevConnected = Connected;
    }
    private void StartFunc()
    {
        Me = TNManager.isHosting;
        rb = GetComponent<Rigidbody2D>();

        if (Me)
        {
            StartCoroutine(SyncClock());
        }
        else
        {
            Debug.Log("hello");
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            // Detached so Cover can trail the snapped body smoothly instead of jumping with it.
            Cover.transform.SetParent(null);
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (TNManager.isInChannel)
        {
            Connected = true;
            // prevConnected is never reset to false, so leaving and rejoining does not run
            // StartFunc again.
            if (!prevConnected)
            {
                StartFunc();
                prevConnected = Connected;
            }
        }
        else
        {
            Connected = false;
        }

        if (Connected && !Me)
        {
            // Closes the fraction ttl of the gap each frame.
            Cover.transform.position = Vector3.Lerp(Cover.transform.position, transform.position, ttl);
            Cover.transform.rotation = Quaternion.Lerp(Cover.transform.rotation, transform.rotation, ttl);

        }
    }


    IEnumerator SyncClock()
    {
        // With the default UPS of 1, the host sends once a second.
        yield return new WaitForSeconds(1 / UPS);

        tno.SendQuickly(3, Target.Others, (Vector2)transform.position, transform.rotation, rb.velocity, rb.angularVelocity);

        StartCoroutine(SyncClock());
    }


    [RFC(3)]
    public void SyncStillPos(Vector2 pos, Quaternion rot, Vector2 vel, float angularVel)
    {
        // Snaps the hidden body to the host state; the visible Cover smooths the jump.
        transform.position = pos;
        transform.rotation = rot;
        rb.velocity = vel;
        rb.angularVelocity = angularVel;
    }

}
