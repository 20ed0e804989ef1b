/*
 * Spins the object at RotateSpeed and, every SummonTime seconds, spawns a zombie at each mouth.
 * Each zombie moves along its mouth's right direction at speed ZV and is tinted Z1Col.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NecromancerScript : MonoBehaviour
{
    public float RotateSpeed;
    public float ZV;
    public float SummonTime;
    private Rigidbody2D rb;
    public GameObject[] mouths;
    public GameObject zombie;
    public Color Z1Col;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.angularVelocity = RotateSpeed;
        StartCoroutine(Summon());

    }

    IEnumerator Summon()
    {
        yield return new WaitForSeconds(SummonTime);
        foreach (GameObject mouth in mouths)
        {
            GameObject temp = Instantiate(zombie, mouth.transform.position, Quaternion.identity);
            temp.GetComponent<Rigidbody2D>().velocity = mouth.transform.right * ZV;
            temp.GetComponent<SpriteRenderer>().color = Z1Col;
        }
        // Restarts itself, so summoning repeats until this object is destroyed.
        StartCoroutine(Summon());
    }
}
