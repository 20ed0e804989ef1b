/*
 * Spawns a spinning summoner whose owning client, after each SummonTime wait, creates one
 * networked zombie at every mouth. Each zombie moves along its mouth's right vector at speed ZV
 * and is tinted with the manager's Z1Col. Creation goes through TNManager with creation function
 * 12, so every client builds the zombie through EnemyObjectNacro.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CnControls;
using TNet;

public class NacromancerMultiplayer : TNBehaviour {

	public float RotateSpeed;
	public float ZV;

	public float SummonTime;

	private Rigidbody2D rb;

	public GameObject[] mouths;

	public GameObject zombie;

	public Color Z1Col;

	private bool Me;

	// Use this for initialization
	void Start () {
	    rb = GetComponent<Rigidbody2D>();
		Z1Col = GameObject.FindGameObjectWithTag("Local_Manager").GetComponent<ManageMultiplayer>().Z1Col;

		Me = tno.isMine;

		if(Me){
			rb.angularVelocity = RotateSpeed;
			StartCoroutine(Summon());
		}
	}

	IEnumerator Summon(){
		yield return new WaitForSeconds(SummonTime);

		foreach (GameObject mouth in mouths){
        TNManager.Instantiate(0, 12, zombie.name, false, mouth.transform.position, (Vector2)mouth.transform.right * ZV, Z1Col);
		}

		// Restarting the coroutine repeats the wave once per SummonTime for as long as the object
		// exists.
		StartCoroutine(Summon());
	}

	[RCC(12)]
    static GameObject EnemyObjectNacro(GameObject prefab, Vector3 pos, Vector2 vel, Color col){
        GameObject go = UnityTools.Instantiate(prefab);
        go.transform.position = pos;
		go.GetComponent<Rigidbody2D>().velocity = vel;
		go.GetComponent<SpriteRenderer>().color = col;

        return go;
    }

}
