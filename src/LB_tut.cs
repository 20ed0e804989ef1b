/*
 * Five seconds after starting, opens the open-world leaderboard when the manager is in adventure
 * mode, otherwise the original one, then destroys itself a second later.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class LB_tut : MonoBehaviour {

    private ManagerScript mgr;

    // Use this for initialization

    void Start () {

        mgr = GameObject.Find ("Manager").GetComponent<ManagerScript> ();

        StartCoroutine (ZabardastiLeaderboard ());

    }



    IEnumerator ZabardastiLeaderboard(){

        yield return new WaitForSeconds (5f);

        Debug.Log ("ZabardastiLeaderboard");

        // Found by name; both objects must exist with those names and components.
        GameObject lbmgr = GameObject.Find ("LeaderBoardMgr");

        if (mgr.AdventureMode) {

            lbmgr.GetComponent<LB_manager> ().LB_Show (lbmgr.GetComponent<LB_manager> ().Horde_OpenWorld_Lb_ID);

        } else {

            lbmgr.GetComponent<LB_manager> ().LB_Show (lbmgr.GetComponent<LB_manager> ().Horde_Original_Lb_ID);

        }

        Destroy (gameObject,1f);

    }

}
