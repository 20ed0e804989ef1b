/*
 * Drives one networked player. The owning client moves it by joystick, tilt or mouse drag, keeps
 * it on screen and sends its position UPS times a second, while remote copies ease toward the last
 * position they received. Its look comes from the playerMods entry chosen by the Mod preference
 * and reaches other clients as a saved call. When the owner touches an enemy, call 16 destroys the
 * player on every client; poison is passed to the manager instead. PlayerMask is unparented in
 * Awake and destroyed together with the player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CnControls;
using TNet;

public class PlayerScript_Multiplayer : TNBehaviour {

	public PlayerMods[] playerMods;

	/// <summary>
	/// Set in Start to 1 plus the Sensitivity preference and multiplied into every movement mode;
	/// e.g. Sensitivity 0.5 gives 1.5.
	/// </summary>
	public float val = 1;

	private Vector3 offset;
	private Vector3 ScreenBounds;
	private bool offsetTaken;

    private Rigidbody2D rb;
	public GameObject PlayerMask;
    public GameObject EnemyPrefab;
    public GameObject ps;
    public GameObject PoisonPs;
	public GameObject GlowObject;

	public DynamicLight dl;

	public ManageMultiplayer mgr;

	public float SpawnTime;

	public float spawnDistance;

    public float EnemySpeed;

    public bool Started;

	public bool useJoyStick;

	public bool useTilt;

	public bool glow;

	public float spee;

	
	/// <summary>
	/// True until the first sync arrives, which snaps a remote copy into place instead of easing it
	/// there.
	/// </summary>
	bool FirstTake = true;


	private bool Me;

	public Color Z1Col;

	public float UPS;

	Vector3 wantedDeadZone = Vector3.zero;

	Vector3 correctedPos;
	/// <summary>
	/// Maps raw acceleration into the frame captured by calibrateAccelerometer.
	/// </summary>
	Matrix4x4 calibrationMatrix;


	// Use this for initialization
	void Awake () {
		// Once unparented, the mask no longer moves or dies with the player, which is why
		// OnDestroy and DestroyPlayerCall destroy it explicitly.
		PlayerMask.transform.SetParent(null);
	}

	public void GlowInThis(bool c){
		GlowObject.SetActive(c);
		glow = c;
	}

	IEnumerator EnableColliders(){
		// Start runs this for the owner, and Update runs it again when C is pressed.
		yield return new WaitForSeconds(2);
		SetAllCollidersStatus(true);
	}

	void Start () {

		val = 1 + PlayerPrefs.GetFloat("Sensitivity",0);

		Me = tno.isMine;

		if(Me){
			StartCoroutine(PosSyncCorot());
			// The owner registers itself as the manager's MyPlayer before SetMod sends its look.
			mgr = GameObject.FindGameObjectWithTag("Local_Manager").GetComponent<ManageMultiplayer>();
			mgr.MyPlayer = gameObject;
			SetMod();
			StartCoroutine(EnableColliders());
		}else{
			// Remote copies never collide locally, so each hit is detected only by the owning
			// client; they stay where they appeared until the first sync.
			SetAllCollidersStatus(false);
			correctedPos = transform.position;
		}

		calibrateAccelerometer();

        rb = GetComponent<Rigidbody2D>();

        ScreenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		ScreenBounds = new Vector3(ScreenBounds.x-0.2f, ScreenBounds.y-0.2f,0f);
	}

	/// <summary>
	/// With glow the tint is white and the plain sprite is used; without glow an Exception sprite,
	/// when set, replaces spr. The Mod preference is read again each time and must be a valid
	/// playerMods index.
	/// </summary>
	public void SetMod(){
		if(glow == false){
			PlayerMask.GetComponent<SpriteRenderer>().color = playerMods[PlayerPrefs.GetInt("Mod",0)].PlayerColor;
		}else{
			PlayerMask.GetComponent<SpriteRenderer>().color = Color.white;
		}

		if(playerMods[PlayerPrefs.GetInt("Mod",0)].Exception == null || glow == true){
			PlayerMask.GetComponent<SpriteRenderer>().sprite = playerMods[PlayerPrefs.GetInt("Mod",0)].spr;
		}else{
			PlayerMask.GetComponent<SpriteRenderer>().sprite = playerMods[PlayerPrefs.GetInt("Mod",0)].Exception;
		}

		PlayerMask.transform.GetChild(0).GetComponent<SpriteRenderer>().color = playerMods[PlayerPrefs.GetInt("Mod",0)].GlowColor;

		PlayerMask.transform.localScale = playerMods[PlayerPrefs.GetInt("Mod",0)].size * Vector3.one;

		// The saved target lets players who join later receive this look too.
		tno.Send("SyncMod", Target.OthersSaved, glow, PlayerPrefs.GetInt("Mod",0));
	}

	[RFC]
	public void SyncMod(bool glw, int mod){
		// The owner already applied its look in SetMod, so only remote copies act on it.
		if(Me == false){
			if(glw == false){
				PlayerMask.GetComponent<SpriteRenderer>().color = playerMods[mod].PlayerColor;
			}else{
				PlayerMask.GetComponent<SpriteRenderer>().color = Color.white;
			}

			if(playerMods[mod].Exception == null || glw == true){
				PlayerMask.GetComponent<SpriteRenderer>().sprite = playerMods[mod].spr;
			}else{
				PlayerMask.GetComponent<SpriteRenderer>().sprite = playerMods[mod].Exception;
			}

			PlayerMask.transform.GetChild(0).GetComponent<SpriteRenderer>().color = playerMods[mod].GlowColor;

			PlayerMask.transform.localScale = playerMods[mod].size * Vector3.one;
		}
	}

	void FixedUpdate () {
		if(Me){
			if(useJoyStick){
				// At full deflection the joystick speed is spee × 0.66 × val and the tilt speed is
				// spee × 2 × val; e.g. spee 5 and val 1 give 3.3 and 10.
				rb.velocity = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical")) * spee * 0.66f * val;
			}else if(useTilt){
				Vector3 dir = getAccelerometer(Input.acceleration);
				rb.velocity = dir * spee * 2 * val;
			}else if(Input.GetKey(KeyCode.Mouse0)){
				Vector3 mousePosition = Input.mousePosition;
				mousePosition.z = 10;

				// val scales the pointer's world position itself, so sensitivity also moves where
				// the pointer maps. The offset captured at the press lets the player follow the
				// pointer without jumping to it, and velocity is ten times the remaining gap; e.g.
				// a 0.5-unit gap gives 5 units per second.
				mousePosition = Camera.main.ScreenToWorldPoint(mousePosition) * val;
		
				if(!offsetTaken){
					offset =  mousePosition - transform.position;
					offsetTaken = true;
				}

				Vector3 targetPosition = mousePosition - offset;

		
				rb.velocity = (targetPosition - transform.position) * 10;
			}else{
				// Releasing clears the offset, so the next press captures a fresh one, and stops
				// the player.
				offsetTaken = false;
				rb.velocity = Vector2.zero;
			}
		}
	}

	void Update () {

	    dl.GetCollidersOnScene();
		
		if(Me){
			// ScreenBounds is the top-right world corner pulled in by 0.2, so the clamp to ±bounds
			// keeps the player inside a screen centred on the world origin.
			transform.position = new Vector3(Mathf.Clamp(transform.position.x, -ScreenBounds.x, ScreenBounds.x), Mathf.Clamp(transform.position.y, -ScreenBounds.y, ScreenBounds.y),0);
		}else{
			// A factor of deltaTime × 10 closes about 17% of the gap per frame at 60 fps.
			transform.position = Vector3.Lerp(transform.position,correctedPos, Time.deltaTime * 10);
		}

		if(Me && Input.GetKeyDown(KeyCode.C)){
			StartCoroutine(EnableColliders());
		}
	}

	IEnumerator PosSyncCorot(){
		yield return new WaitForSeconds(1/UPS);

		// Id 1 is received by OnSerialisedSync on the other clients.
		tno.SendQuickly(1, Target.Others, (Vector2)transform.position);

		StartCoroutine(PosSyncCorot());
	}

	[RFC(1)]
	public void OnSerialisedSync (Vector2 pos){
			if(FirstTake == true){
				transform.position = pos;
				FirstTake = false;
			}
			correctedPos = pos;
	}

	void OnDestroy(){
		Destroy(PlayerMask);
		// The eliminated screen appears only for the owner and only when the manager's GameMode is
		// 1.
		if(Me && mgr.GameMode == 1){
			mgr.ShowEliminated();
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		if(Me){
			if(col.tag == "Enemy" && col.gameObject.GetComponent<EnemyScriptMultiplayer>().reduce == false){
				// The death is flagged as the last one when AlivePlayers has at most one entry,
				// and the saved target also reaches later joiners.
				if(mgr.AlivePlayers.Length <= 1){
					tno.Send(16, Target.AllSaved, true);
				}else{
					tno.Send(16, Target.AllSaved, false);
				}
			}else if(col.tag == "Poison" && col.gameObject.GetComponent<Poison_Multiplayer>().reduce == false){
				mgr.Poisoned();
                Instantiate(PoisonPs, col.transform.position, Quaternion.identity);
				col.GetComponent<Poison_Multiplayer>().DestroyByAdmin();
			}
		}
	}

	[RFC(16)]
    public void DestroyPlayerCall(bool LastOne)
    {
        if (LastOne)
        {
            // For the last player the first child (lightHolder) moves under the Dummy object so it
            // outlives the player, and the dummy takes over refreshing the light's colliders.
            Transform lightHolder = this.gameObject.transform.GetChild(0);
			Transform dummy = GameObject.FindGameObjectWithTag("Dummy").transform;

            lightHolder.SetParent(dummy);
			dummy.GetComponent<GetCollidersOnScene_Script>().dl = dl;
			dummy.GetComponent<GetCollidersOnScene_Script>().Auto_Refresh = true;
        }

        Destroy(PlayerMask);
        Destroy(gameObject);
		// The particle effect still spawns at this position because Destroy takes effect only at
		// the end of the frame.
		Instantiate(ps, transform.position, Quaternion.identity);
    }

	public void SetAllCollidersStatus(bool active){
		Collider2D []colliders = GetComponents<Collider2D>();
		foreach (var item in colliders)
		{
			item.enabled = active;
		}
	}

    /// <summary>
    /// Retrieves the accelerometer's vector and multiplies it by the calibration matrix.
    /// We create a vector using Unitys' builtins to pass into the matrix function, with the result as our new accelerometer vector.
    /// </summary>
    /// <returns></returns>
    Vector3 getAccelerometer(Vector3 accelerator)
    {
        //Get the acceleration vector corrected by the calibration matrix.
        return this.calibrationMatrix.MultiplyVector(accelerator);
    }

    /// <summary>
    /// Called to reposition and reset the calibration matrix.
    /// </summary>
    public void calibrateAccelerometer()
    {
        // The current reading becomes the rest pose: the rotation from (0,0,-1) to it is inverted,
        // so holding the device as at calibration yields about (0,0,-1), and tilting away produces
        // the x and y used for movement.
        wantedDeadZone = Input.acceleration;
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), wantedDeadZone);
        //Create a matrix from the -gravity now
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1.0f, 1.0f, 1.0f));
        this.calibrationMatrix = matrix.inverse;
    }
}
