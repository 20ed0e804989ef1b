/*
 * Keeps one leaderboard object across scenes, activating Google Play Games on Start and signing
 * the local user in, with success recorded in MeLoggedIn. Other scripts post scores through
 * Social.ReportScore or open a leaderboard's UI by passing one of the three ID strings.
 */
using System;



using UnityEngine;

using UnityEngine.SocialPlatforms;



public class LB_manager : MonoBehaviour {

    public GameObject knobtst2;

    public bool MeLoggedIn;

    // Use this for initialization

    private static Action<bool> wf;

    public string Horde_Original_Lb_ID = "YOUR_ORIGINAL_LEADERBOARD_ID";

    public string Horde_OpenWorld_Lb_ID= "YOUR_OPENWORLD_LEADERBOARD_ID";

    public string Horde_Multiplayer_Lb_ID = "YOUR_MULTIPLAYER_LEADERBOARD_ID";

    public void Awake()

    {

        DontDestroyOnLoad(this);



        // A second copy arriving with a later scene finds the first and destroys itself.
        if (FindObjectsOfType(GetType()).Length > 1)

        {

            Destroy(gameObject);

        }

    }

    void Start () {

        // Activation comes before LB_Login so the Social calls go through the Play Games platform.
        GooglePlayGames.PlayGamesPlatform.Activate ();

        LB_Login ();

        if (knobtst2 == null) {

            knobtst2 = GameObject.Find ("KnobTst2");

        }

        // Resets playedTimes to zero on every launch.
        PlayerPrefs.SetInt("playedTimes", 0);

    }





    public void LB_PostScore(int score ,string Lb_Id){

        Social.ReportScore(score, Lb_Id, success =>

        {

            if (success)

            {

                Debug.Log("ScorePosted");

            }

            else

            {

                Debug.Log("Score not posted !");

            }

        });

    }



    public void LB_Show(string Lb_Id){

        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(Lb_Id);

    }



    public void LB_Login() 

    {

        Debug.Log("LB_Login");

        Social.localUser.Authenticate(success =>

        {

            if (success)

            {

                Debug.Log("Login Sucessful");

                MeLoggedIn = true;

            }

            else

            {

                Debug.Log("Login Failed");

            }



        });

    }

    void Update () {

		
	}

}
