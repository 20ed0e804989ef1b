/*
 * Trigger that removes Enemy-tagged objects whose EnemyScriptMultiplayer still marks them
 * JustSpawn, and sets reduce on the others.
 */
using UnityEngine;

public class StillObjectMultiplayer : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Enemy")
        {

            if (col.GetComponent<EnemyScriptMultiplayer>().JustSpawn)
            {
                Destroy(col.gameObject);

            }

            else
            {
                col.GetComponent<EnemyScriptMultiplayer>().reduce = true;


            }

        }
    }
}
