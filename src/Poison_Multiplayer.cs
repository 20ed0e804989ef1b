/*
 * Networked homing poison. The owning client homes toward a fixed target point, as in the
 * single-player version, and sends its pose to others UPS times a second through RFC 17. Remote
 * copies ease toward the last received pose. Every copy sets reduce on its own 10-second timer,
 * then shrinks and removes itself locally. DestroyByAdmin tells all copies, and only the owner's
 * copy destroys the object over the network.
 */
using System.Collections;
using System.Collections.Generic;
using TNet;
using UnityEngine;

public class Poison_Multiplayer : TNBehaviour
{
    public Vector3 PlayerTransform;
    public float ttl;
    public float MyForce;
    Rigidbody2D rb;
    bool follow;
    bool Me;
    public float UPS;
    public bool reduce;
    Vector3 CorrectedPos;
    Quaternion CorrectedRot;
    // Use this for initialization
    void Start()
    {
        // Ownership is cached once; only the owner runs physics and sends sync.
        Me = tno.isMine;
        // Remote copies stay where they appeared until the first sync.
        CorrectedPos = transform.position;
        CorrectedRot = transform.rotation;
        if (Me)
        {
            rb = GetComponent<Rigidbody2D>();
            StartCoroutine(followTimer());
            StartCoroutine(SyncClock());
        }
        // Runs on every copy separately, so each shrinks on its own clock.
        StartCoroutine(ReduceTimer());
    }

    IEnumerator ReduceTimer()
    {
        yield return new WaitForSeconds(10f);
        reduce = true;

    }
    IEnumerator followTimer()
    {
        yield return new WaitForSeconds(0.1f);
        follow = true;
        yield return new WaitForSeconds(1f);
        rb.drag = 0f;
        follow = false;
    }

    private void Update()
    {
        if (Me)
        {
            if (follow)
            {
                // The target is a point fixed at spawn, not a moving transform.
                Vector3 difference = PlayerTransform - transform.position;
                difference.Normalize();
                float rotz = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
                Quaternion WantedRot = Quaternion.Euler(0, 0, rotz - 90);
                transform.rotation = Quaternion.Lerp(transform.rotation, WantedRot, ttl);
            }
        }
        else
        {
            // Eases by deltaTime × 2 per frame, about 3.3% of the gap at 60 fps.
            transform.position = Vector3.Lerp(transform.position, CorrectedPos, Time.deltaTime * 2);
            transform.rotation = Quaternion.Lerp(transform.rotation, CorrectedRot, Time.deltaTime * 2);
        }


        if (reduce)
        {
            // Each frame scale becomes 0.902 of itself (1 − 0.1 + 0.1 × 0.02). A unit scale,
            // magnitude 1.73, falls below 0.1 after about 28 frames.
            transform.localScale = Vector3.Lerp(transform.localScale, transform.localScale * 0.02f, 0.1f);
            if (transform.localScale.magnitude < 0.1f)
            {
                // Local removal only; each client removes its own copy.
                Destroy(gameObject);
            }

        }
    }

    IEnumerator SyncClock()
    {
        // UPS 10 means a send every 0.1 s.
        yield return new WaitForSeconds(1 / UPS);
        // Sending stops once shrinking starts, since every copy shrinks on its own.
        if (!reduce)
            tno.Send(17, Target.Others, (Vector2)transform.position, transform.rotation);
        StartCoroutine(SyncClock());
    }
    [RFC(17)]
    public void PositionSyncPoison(Vector2 pos, Quaternion rot)
    {

        CorrectedPos = pos;
        CorrectedRot = rot;

    }
    void FixedUpdate()
    {

        if (Me)
        {
            if (follow)
            {
                rb.AddForce(transform.up * MyForce);
            }

        }
    }

    public void DestroyByAdmin()
    {
        tno.Send("DesMePoison", Target.All);
    }
    [RFC]
    public void DesMePoison()
    {
        if (Me)
        {
            // Only the owner's copy calls TNManager.Destroy.
            TNManager.Destroy(gameObject);
        }
    }

}
