using UnityEngine;
using System.Collections;

/// <summary>
/// Makes an obstacle react to enemies that touch it: newly spawned enemies are deleted and the rest
/// are flagged to reduce, while world objects also lose health, flash on each hit and blink out
/// once health is gone. It colors, and finally destroys, its parent's sprite.
/// </summary>
public class StillObject : MonoBehaviour {

    public bool IsWorldObj = false;

	public Color HitCol,DeadCol;
	/// <summary>
	/// With Health at 5, five hits are absorbed and the sixth starts the blink, which runs 20 steps
	/// of 0.05 s, one second, before the parent is destroyed.
	/// </summary>
	int Health = 5, BlinkTimes = 20;
	bool dead, clear;
	public Color PrevCol;
	public SpriteRenderer sr;

	void Start () {
		sr = transform.parent.GetComponent<SpriteRenderer>();
		PrevCol = sr.color;
	}
	
	void OnTriggerEnter2D (Collider2D col) {

        if (IsWorldObj)
        {
            if (col.tag == "Enemy")
            {
                if (col.GetComponent<EnemyScript>().JustSpawn)
                {
                    Destroy(col.gameObject);
                }
                else
                {
                    col.GetComponent<EnemyScript>().reduce = true;
                    StartCoroutine(HitByEnemy());
                }

            }
        }
        else {
            if (col.tag == "Enemy")
            {
                if (col.GetComponent<EnemyScript>().JustSpawn)
                {
                    Destroy(col.gameObject);
                }
                else
                {
                    col.GetComponent<EnemyScript>().reduce = true;
                }

            }
        }



	}

	IEnumerator HitByEnemy () {

		if (Health == 0) {

			// dead lets only the first hit at zero health start the blink chain.
			if (!dead) {
				StartCoroutine (BlinkAndDestroy ());
				dead = true;
			}

		} else {
			Health--;
			sr.color = HitCol;
		}

		yield return new WaitForSeconds (0.05f);
		sr.color = PrevCol;

	}

	IEnumerator BlinkAndDestroy () {
		yield return new WaitForSeconds (0.05f);

		// clear starts false, so the first step paints DeadCol, and the colors alternate from
		// there.
		if (clear) {
			sr.color = PrevCol;
		} else {
			sr.color = DeadCol;
		}
		BlinkTimes--; clear = !clear;
		if (BlinkTimes > 0) {
			StartCoroutine (BlinkAndDestroy ());
		} else {
			Destroy (transform.parent.gameObject);
		}
	}
}
