/*
 * Homing projectile: after 0.1 s it spends one second turning toward PlayerTransform and thrusting
 * along its up axis. Then drag is cleared and it coasts. It stops homing early if the target is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonScript : MonoBehaviour
{
    public Transform PlayerTransform;
    public float ttl;
    public float MyForce;
    Rigidbody2D rb;
    bool follow;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(followTimer());
    }

    IEnumerator followTimer()
    {
        yield return new WaitForSeconds(0.1f);
        follow = true;
        yield return new WaitForSeconds(1f);
        // Clearing drag lets it keep the speed it has when homing ends.
        rb.drag = 0f;
        follow = false;
    }

    private void Update()
    {
        if (follow && PlayerTransform != null)
        {
            Vector3 difference = PlayerTransform.position - transform.position;
            difference.Normalize();

            float rotz = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
            // Atan2 measures from +x, while the sprite faces along its up axis, hence the -90
            // degrees.
            Quaternion WantedRot = Quaternion.Euler(0, 0, rotz - 90);
            transform.rotation = Quaternion.Lerp(transform.rotation, WantedRot, ttl);
        }

    }

    void FixedUpdate()
    {

        if (follow && PlayerTransform != null)
        {

            // Thrust follows the current facing, so the path curves as the rotation catches up.
            rb.AddForce(transform.up * MyForce);

        }
    }
}
