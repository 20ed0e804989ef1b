using UnityEngine;
using System.Collections;
using TNet;

public class EnemyScriptMultiplayer : TNBehaviour
{
    public bool reduce;
    private bool Shown;
    private bool Me;
    Rigidbody2D rb;
    public float UPS = 10;
    public bool JustSpawn = true;

    IEnumerator reduceAndDestroy()
    {
        yield return new WaitForSeconds(0.1f);
        JustSpawn = false;
        yield return new WaitForSeconds(10);
        reduce = true;
    }
    [RFC(5)] // 5 = sharing reduce status
    public void ReduceSignal()
    {
        JustSpawn = false;
        reduce = true;
    }
    public void SendReduceSignal()
    {
        if (Me)
        {
            tno.Send(5, Target.All);
        }
    }

    void Start()
    {
        Me = tno.isMine;
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(reduceAndDestroy());
        if (Me)
        {
            StartCoroutine(SyncClock());
        }
    }

    void Update ()
    {
        if (reduce)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, transform.localScale * 0.02f, 0.1f);
            if (transform.localScale.magnitude < 0.1f)
            {
                Destroy(gameObject);
            }
        };
        if (Me)
        {
            if (!Shown)
            {
                if (GetComponent<SpriteRenderer>().isVisible)
                {
                    Shown = true;
                }
            }
            else
            {
                if (!GetComponent<SpriteRenderer>().isVisible)
                {
                    //destroy
                    tno.DestroySelf();
                }
            }
        }
    }

    [RFC(6)] // 6 = sharing position
    public void PositionSyncEnemy(Vector2 pos, Quaternion rot, Vector2 vel, float angularVel)
    {
        transform.position = pos;
        transform.rotation = rot;
        rb.velocity = vel;
        rb.angularVelocity = angularVel;
    }

    IEnumerator SyncClock()
    {
        yield return new WaitForSeconds(1 / UPS);
        if (!reduce)
            tno.Send(6, Target.Others, new Vector2(transform.position.x, transform.position.y), transform.rotation, rb.velocity, rb.angularVelocity);
        StartCoroutine(SyncClock());
    }
    


}
