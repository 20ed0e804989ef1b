/*
 * Runs a networked (TNet) multiplayer round in one Unity scene, from gathering players to game
 * over and restart. Each client announces itself, spawns its own player once it has heard from
 * every other client, and collects all objects tagged MP_Player into AlivePlayers. The round
 * starts when every player has set its "Ready" player data and there are at least two of them. The
 * host picks the game mode and background theme and pushes them to the others through saved RFCs.
 * Only the host runs the enemy, wave and pickup spawn loops, which create objects on every client
 * through the RCC factory methods. Update watches AlivePlayers and ends the round once it empties
 * after the start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TNet;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class ManageMultiplayer : TNBehaviour
{
	public float SpawnTime;
	public float SpawnTime2;
	public float SpawnTime3;
	public float spawnDistance;
	public float EnemySpeed;
	public GameObject playerPrefab;
	public GameObject Enemy;
	public GameObject Enemy2;
	public GameObject[] Enemy3;

	public GameObject ReadyBtn;
	public GameObject FinalUi;
	public GameObject TitleUi;
	public GameObject RestartBtn;
	public GameObject MusicPlayer;
	public GameObject TempLight;

	public GameObject RightJoyCntrol;
	public GameObject LeftJoyCntrol;

	public bool Started;
	public bool GameOver;

	public Color Z1Col;

	private bool FoundMyPlayer;

	public GameObject MyPlayer;

	public GameObject FadeUp;

	/// <summary>
	/// Both counts are rebuilt on every poll of ReadyStatusUpdater and include the local player.
	/// </summary>
	private int totalPlayers;
	private int ReadyPlayers;

	/// <summary>
	/// True on the host; it gates game mode and colour syncing, restart rights and every spawn
	/// loop.
	/// </summary>
	private bool Me;
	private bool once;
	/// <summary>
	/// Cleared by SpawnEnemy3 for the first half of each boss period, which pauses the regular
	/// SpawnEnemy spawns while a boss comes in.
	/// </summary>
	private bool contSpawn = true;

	/// <summary>
	/// Read from PlayerPrefs on the host and copied to clients by SyncGameMode; it selects the
	/// scoring, time counter and pickup rules.
	/// </summary>
	public int GameMode;//0-Co-op; 1-Elim
	OfflineMultiplayerScript oms;

	/// <summary>
	/// Set by Update when an entry of AlivePlayers is destroyed or inactive, and cleared in the
	/// same frame after the array is rebuilt.
	/// </summary>
	bool playersChanged;
	bool runonce;
	/// <summary>
	/// Index into CamColors chosen by the host and received by clients in SyncBgColor, so all
	/// clients use the same theme.
	/// </summary>
	private int SyncedColorIndex;
	private bool SyncedColorGreyscale;

	public GameObject soundSpr;
	public bool IsReady;
	public Color ReadyColor;
	public Color NotReadyColor;
	public GameObject[] AlivePlayers;

	public Text FinalScore;
	public Text BestScore;

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.R))
			Application.LoadLevel(Application.loadedLevel);

		// The temporary light is only needed until at least one player object exists in the scene.
		if(AlivePlayers.Length > 0)
		{
			foreach(GameObject Each in AlivePlayers)
			{
				// Unity's overloaded == treats a destroyed object as null, so this catches both
				// despawned and deactivated players.
				if(Each == null || !Each.activeSelf)
					playersChanged = true;
			}
			if(TempLight != null)
				Destroy(TempLight);
		}else
		{
			// The GameOver flag makes GameOverFunc run once per round, even though AlivePlayers
			// stays empty on later frames.
			if(Started && !GameOver)
			{
				GameOverFunc();
				GameOver = true;
			}
		}
		if(playersChanged)
		{	AlivePlayerRefresh();
			playersChanged = false;
		}

		// Each player light eases toward a grey of 1/N per channel. With 4 players the target is
		// 0.25, and each frame closes 5% of the remaining gap.
		foreach(GameObject Each in AlivePlayers)
		{
			Each.GetComponent<PlayerScript_Multiplayer>().dl.LightColor = Color.Lerp(Each.GetComponent<PlayerScript_Multiplayer>().dl.LightColor , 
			                                                                         new Color(1f/AlivePlayers.Length,
			          1f/AlivePlayers.Length,
			          1f/AlivePlayers.Length, 0f), 0.05f);
		}

		// TNManager.players leaves out the local player, hence the +1. Once the scene holds one
		// MP_Player object per connected player, the local setup runs exactly once.
		if(!FoundMyPlayer && TNManager.players.Count+1 == AlivePlayers.Length)
		{
			Debug.Log(TNet.TNManager.players.Count);
			MyPlayerSpawnEvents();
			FoundMyPlayer = true;
		}

		if(!Started && FoundMyPlayer)
		{
			if(Input.GetMouseButtonDown(0))
			{
				CastRay();
			}

			// The slider works on a 0–100 scale. A value of 50 gives the player a multiplier of
			// 50/100 + 1 = 1.5.
			SensitivityValueTxt.text = SensitivitySlider.value.ToString();

			MyPlayer.GetComponent<PlayerScript_Multiplayer>().val = SensitivitySlider.value/100f + 1;
		}

		// Runs once after the start. ControlsType 1 shows the right joystick and 2 shows the left
		// one. The host also schedules pickups here.
		if(Started && !runonce)
		{
			if(PlayerPrefs.GetInt("ControlsType" , 0) == 1)
			{
				RightJoyCntrol.SetActive(true);
			}
			else if(PlayerPrefs.GetInt("ControlsType" , 0) == 2)
			{
				LeftJoyCntrol.SetActive(true);
			}

			if(Me)
			{
				Debug.Log("StartPickupSpawn ();");
				StartCoroutine(StartPickupSpawn());
			}
			runonce = true;
		}

		// Keyboard shortcuts: Space asks every client to restart, and Return toggles ready.
		if(Input.GetKeyDown(KeyCode.Space))
		{
			_Restart_Btn();
		}

		if(Input.GetKeyDown(KeyCode.Return))
		{
			_Start_Btn();
		}
	}

	/// <summary>
	/// Uses a 2D raycast from the mouse and ignores clicks while the settings panel is open.
	/// Clicking SoundBtn flips the SoundEnabled pref, shows child 0 as the muted marker and sets
	/// the global listener volume to match.
	/// </summary>
	private void CastRay()
	{
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity);
		if(hit && !SettingsPanel.activeSelf)
		{
			if(hit.collider.gameObject.name == "SoundBtn")
			{
				if(PlayerPrefs.GetInt("SoundEnabled" , 1) == 1)
				{
					PlayerPrefs.SetInt("SoundEnabled" , 0);
					hit.transform.GetChild(0).gameObject.SetActive(true);
					AudioListener.volume = 0f;
				}else
				{
					PlayerPrefs.SetInt("SoundEnabled" , 1);
					hit.transform.GetChild(0).gameObject.SetActive(false);
					AudioListener.volume = 1f;
				}
			}
			else if(hit.collider.gameObject.name == "rankBtn")
			{
			}
		}
	}

	/// <summary>
	/// Needs AlivePlayers and MyPlayer filled in first: the theme and shadow steps loop over
	/// AlivePlayers, and the control step sets fields on MyPlayer. The stored sensitivity (0–1,
	/// default 0.5) is scaled back to the slider's 0–100 range.
	/// </summary>
	private void MyPlayerSpawnEvents()
	{
		ThemeSetterAtStart();
		updateControls();
		updateShadowState();
		
		SensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity" , 0.5f)*100f;
		
		GameObject.Find("Fader").GetComponent<Animator>().SetBool("ManualFade" , false);
		
		MyPlayer.GetComponent<PlayerScript_Multiplayer>().SetMod();
		foreach(PlayersAliveBoard b in FindObjectsOfType(typeof(PlayersAliveBoard))) b.FirstRefresh();
		if(Me)
		{
			// OthersSaved keeps the call on the server, so players who join later still receive
			// the host's game mode.
			tno.Send ("SyncGameMode" , Target.OthersSaved ,GameMode);

		}
		Debug.Log("Gamemode : "+GameMode.ToString());
	}

	[RFC]
	public void SyncGameMode(int mode)
	{
		GameMode = mode;
	}

	// Use this for initialization
	void Start ()
	{
		// Me has to be set first, because the later branches decide on it.
		Me = TNManager.isHosting;
		
		StartCoroutine (spawnChecker ());
		
		// Every other client counts this call in Cnt. spawnChecker compares that count against the
		// number of other players.
		tno.Send ("Cnt" , Target.OthersSaved);
		
		if(Me)
		{
			GameMode = PlayerPrefs.GetInt("GameMode" , 0);
		}
		
		StartCoroutine(ReadyStatusUpdater());
		StartCoroutine(PlayerGetter());
		
		if(Me == false)
		{
			RestartBtn.SetActive(false);
		}else
		{
			// The integer Random.Range excludes its upper bound. With 5 colours, greyscale comes
			// from Random.Range(0,10) == 0, a 1-in-10 chance.
			SyncedColorIndex = Random.Range(0 , CamColors.Length);
			if(Random.Range(0,CamColors.Length*2) == 0)
			{
				SyncedColorGreyscale = true;
			}else
			{
				SyncedColorGreyscale = false;
			}
			tno.Send("SyncBgColor" , Target.OthersSaved , SyncedColorIndex , SyncedColorGreyscale);
		}

		
		if(PlayerPrefs.GetInt("SoundEnabled" , 1) == 1)
		{
			soundSpr.transform.GetChild(0).gameObject.SetActive(false);
		}else
		{
			soundSpr.transform.GetChild(0).gameObject.SetActive(true);
			AudioListener.volume = 0f;
		}
	}

	[RFC]
	public void SyncBgColor(int colorIndex, bool greyscale)
	{
		SyncedColorIndex = colorIndex;
		SyncedColorGreyscale = greyscale;
	}

	/// <summary>
	/// Polls every 0.2 s until a Cnt has arrived from each other player. It then announces again,
	/// spawns the local player, waits a second so the objects can appear, and runs DelayedStart.
	/// </summary>
	IEnumerator spawnChecker()
	{
		yield return new WaitForSeconds(0.2f);
		if(PCount >= TNManager.players.Count)
		{
			tno.Send("Cnt" , Target.OthersSaved);
			CreatePlayer();
			yield return new WaitForSeconds(1f);
			DelayedStart();
		}else
		{
			Debug.Log(PCount + " P/P " + TNManager.players.Count);
			StartCoroutine(spawnChecker());
		}
	}

	/// <summary>
	/// Starts the faster enemies 12 s after the round begins and the boss loop 13 s after that (25
	/// s in).
	/// </summary>
	IEnumerator waves()
	{
		yield return new WaitForSeconds(12f);
		StartCoroutine(SpawnEnemy2());
		yield return new WaitForSeconds(13f);
		StartCoroutine(SpawnEnemy3());
	}

	/// <summary>
	/// Before the start, repeats DelayedStart every 0.2 s so the ready colour, the Ready data and
	/// AlivePlayers keep up with arriving players.
	/// </summary>
	IEnumerator PlayerGetter()
	{
		yield return new WaitForSeconds(0.2f);
		if(!Started){
			DelayedStart();
			StartCoroutine (PlayerGetter());
		}
	}

	private void DelayedStart()
	{
		if(IsReady)
		{
			ReadyBtn.GetComponent<SpriteRenderer>().color = ReadyColor;
		}
		else
		{
			ReadyBtn.GetComponent<SpriteRenderer>().color = NotReadyColor;
		}
		TNManager.SetPlayerData("Ready" , IsReady);
		
		GetAllPlayersInScene();
	}

	IEnumerator ReadyStatusUpdater()
	{
		yield return new WaitForSeconds(0.3f);
		totalPlayers = TNManager.players.Count+1;
		// Counts the other players plus the local one. For example, 3 players with 2 ready keeps
		// polling. A lone player never starts, because more than one player is required.
		int rp = 0;
		int tp = 0;
		foreach(Player Each in TNManager.players)
		{
			if(Each.Get <bool> ("Ready"))
			{
				rp++;
			}
			tp++;
		}
		if(TNManager.player.Get <bool> ("Ready"))
		{
			rp++;
		}
		tp++;

		totalPlayers = tp;
		ReadyPlayers = rp;

		if(ReadyPlayers == totalPlayers && totalPlayers >1){ Debug.Log("Started !"); Started = true;
			MusicPlayer.GetComponent<MusicManager>().ZeroToFull();
			Score.gameObject.GetComponent<Animator>().SetBool("StartScore" , true);
			StartCoroutine (Local_TimeCounter());
			TitleUi.GetComponent<Animator>().SetTrigger("GameStart");
			// Spawning runs only on the host; clients get the objects through
			// TNManager.Instantiate.
			if(Me)
			{
				StartCoroutine (SpawnEnemy());
				StartCoroutine (waves());
				// Respawn pickups are co-op only, as in SpawnPickup.
				if(GameMode == 0) StartCoroutine (respawnPickupSpawnClock());
			}
		}

		// The poll re-schedules itself only until the round has started.
		if(!Started){ StartCoroutine (ReadyStatusUpdater ()); }
	}

	/// <summary>
	/// Does the same work as DelayedStart without rescanning the scene for players.
	/// </summary>
	private void StartFunc()
	{
		if(IsReady)
		{
			ReadyBtn.GetComponent<SpriteRenderer>().color = ReadyColor;
		}
		else
		{
			ReadyBtn.GetComponent<SpriteRenderer>().color = NotReadyColor;
		}
		TNManager.SetPlayerData("Ready" , IsReady);
	}
	
	public void _Start_Btn()
	{
		_ReadyBtn();
	}

	/// <summary>
	/// Player ids 1–3 get fixed slots; any other id gets a random x between -0.5 and 0.5. The
	/// object is built on all clients by the PlayerObject RCC.
	/// </summary>
	public void CreatePlayer()
	{
		Vector3 spawnPos;
		switch(TNManager.player.id)
		{
		case 1 : spawnPos = new Vector3(-2f , 2.6f , 0f); break;
		case 2 : spawnPos = new Vector3(2f , 2.6f , 0f); break;
		case 3 : spawnPos = new Vector3(0f , 2.6f , 0f); break;
		default : spawnPos = new Vector3(Random.value - 0.5f , 2.6f , 0f); break;
		}
		TNManager.Instantiate(0 , "PlayerObject" , playerPrefab.name , false , spawnPos);
	}

	/// <summary>
	/// The factory TNet calls on every client to build the object sent by CreatePlayer.
	/// </summary>
	[RCC]
	static GameObject PlayerObject(GameObject prefab, Vector3 pos)
	{
		GameObject go = TNet.UnityTools.Instantiate(prefab);
		go.transform.position = pos;
		return go;
	}

	/// <summary>
	/// Ready can be toggled only when every connected player's object is in the scene.
	/// </summary>
	private void _ReadyBtn()
	{

		if(AlivePlayers.Length == TNManager.players.Count+1)
		{
			IsReady = !IsReady;
			if(IsReady)
			{
				ReadyBtn.GetComponent<SpriteRenderer>().color = ReadyColor;
			}
			else
			{
				ReadyBtn.GetComponent<SpriteRenderer>().color = NotReadyColor;
			}
			TNManager.SetPlayerData("Ready" , IsReady);
		}
	}

	/// <summary>
	/// intensity keeps the first light intensity it reads. Each light is then set to that base
	/// divided by the player count: a base of 2 with 4 players gives 0.5. Because the base stays
	/// cached, repeated calls do not divide again.
	/// </summary>
	public void GetAllPlayersInScene()
	{
		AlivePlayers = GameObject.FindGameObjectsWithTag("MP_Player");
		foreach(GameObject Each in AlivePlayers)
		{
			if(intensity == 0)
			{
				intensity = Each.transform.GetChild(0).GetChild(0).GetComponent<Light>().intensity;
			}
			Each.transform.GetChild(0).GetChild(0).GetComponent<Light>().intensity = intensity/AlivePlayers.Length;
		}
	}

	/// <summary>
	/// Rescans the tagged players and has every PlayersAliveBoard redraw from the new set.
	/// </summary>
	private void AlivePlayerRefresh()
	{
		AlivePlayers = GameObject.FindGameObjectsWithTag("MP_Player");
		foreach(PlayersAliveBoard b in FindObjectsOfType(typeof(PlayersAliveBoard))) b.AlivePlayerRefresh();
		Debug.Log("AlivePlayerRefresh()");
	}

	float intensity;
	int PCount;

	/// <summary>
	/// Counts announcements from other clients; spawnChecker reads the count.
	/// </summary>
	[RFC]
	public void Cnt()
	{
		PCount ++;
	}

	/// <summary>
	/// Every SpawnTime seconds the enemy is placed spawnDistance away from a random alive player,
	/// in a random direction. It moves toward that player at offset × EnemySpeed, so distance 10
	/// and speed 0.3 give 3 units/s. The loop reschedules itself whether or not it spawned.
	/// </summary>
	IEnumerator SpawnEnemy()
	{
		yield return new WaitForSeconds(SpawnTime);
		if(Started && contSpawn && AlivePlayers.Length != 0){
			int rnd = Random.Range(0 , AlivePlayers.Length);
			Vector3 spwnOffset = Random.insideUnitCircle.normalized * spawnDistance;
			if(AlivePlayers[rnd] != null)
			{
				Vector3 posFinal = AlivePlayers[rnd].transform.position + spwnOffset;
				Vector2 velFinal = ((Vector2)(AlivePlayers[rnd].transform.position - posFinal) * EnemySpeed);
				TNManager.Instantiate(0 , 11 ,Enemy.name , false , posFinal , velFinal , Z1Col);
			}
		}

		StartCoroutine(SpawnEnemy());
	}

	/// <summary>
	/// Built on every client with the position, velocity and theme colour Z1Col sent by SpawnEnemy.
	/// </summary>
	[RCC(11)]
	static GameObject EnemyObject(GameObject prefab, Vector3 pos , Vector2 vel , Color col)
	{
		GameObject go = TNet.UnityTools.Instantiate(prefab);
		go.transform.position = pos;
		go.GetComponent<Rigidbody2D>().velocity = vel;
		go.GetComponent<SpriteRenderer>().color = col;
		return go;
	}

	/// <summary>
	/// Uses the same placement as SpawnEnemy but 1.5× the speed and no colour. It spawns through
	/// RCC 14 every SpawnTime2 seconds.
	/// </summary>
	IEnumerator SpawnEnemy2()
	{
		yield return new WaitForSeconds(SpawnTime2);
		if(AlivePlayers.Length != 0){
			int rnd = Random.Range(0 , AlivePlayers.Length);
			Vector3 spwnOffset = Random.insideUnitCircle.normalized * spawnDistance;
			Vector3 posFinal = AlivePlayers[rnd].transform.position + spwnOffset;
			Vector2 velFinal = ((Vector2)(AlivePlayers[rnd].transform.position - posFinal) * EnemySpeed*1.5f);

			TNManager.Instantiate(0 , 14 ,Enemy2.name , false , posFinal , velFinal);
		}
		StartCoroutine(SpawnEnemy2());
	}

	[RCC(14)]
	static GameObject EnemyObject2(GameObject prefab, Vector3 pos, Vector2 vel)
	{
		GameObject go = TNet.UnityTools.Instantiate(prefab);
		go.transform.position = pos;
		go.GetComponent<Rigidbody2D>().velocity = vel;
		return go;
	}

	/// <summary>
	/// Spawns a random boss from Enemy3 at once, moving at 0.2× speed. Regular spawns pause for
	/// half of SpawnTime3, and the loop repeats after the full SpawnTime3.
	/// </summary>
	IEnumerator SpawnEnemy3()
	{
		int RandomBoss = Random.Range(0 , Enemy3.Length);
		contSpawn = false;
		if(Started && AlivePlayers.Length != 0){
			int rnd = Random.Range(0 , AlivePlayers.Length);
			Vector3 spwnOffset = Random.insideUnitCircle.normalized * spawnDistance;
			Vector3 posFinal = AlivePlayers[rnd].transform.position + spwnOffset;
			Vector2 velFinal = ((Vector2)(AlivePlayers[rnd].transform.position - posFinal) * EnemySpeed*0.2f);
			
			TNManager.Instantiate(0 , 15 ,Enemy3[RandomBoss].name , false , posFinal , velFinal);
		}
		yield return new WaitForSeconds(SpawnTime3/2f);
		contSpawn = true;
		yield return new WaitForSeconds(SpawnTime3/2f);
		StartCoroutine(SpawnEnemy3());
	}

	[RCC(15)]
	static GameObject EnemyObject3(GameObject prefab, Vector3 pos , Vector2 vel)
	{
		GameObject go = TNet.UnityTools.Instantiate(prefab);
		go.transform.position = pos;
		go.GetComponent<Rigidbody2D>().velocity = vel;
		return go;
	}

	/// <summary>
	/// Time scale and fixed step are put back to Unity's defaults of 1 and 0.02. In co-op the host
	/// sends its counter so all clients show one shared score; in elimination each client keeps its
	/// own.
	/// </summary>
	private void GameOverFunc()
	{
		Debug.Log ("Game Over");
		TitleUi.GetComponent<Animator>().SetTrigger("TitleShow");
		FinalUi.SetActive(true);
		FinalUi.GetComponent<Animator>().SetTrigger("gameEnd");
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02F;
		
		if(GameMode == 0)
		{
			if(Me)
			{
				tno.Send("ScoreSync" , Target.Others , Tcounter);
				FinalScore.text = Tcounter.ToString();
			}
		}else if(GameMode == 1)
		{
			FinalScore.text = Tcounter.ToString();
		}
		SetBestScore(Tcounter);
	}

	/// <summary>
	/// Replaces the client's own counter with the host's co-op score and updates the best score
	/// with it.
	/// </summary>
	[RFC]
	public void ScoreSync(int s)
	{
		Tcounter = s;
		Score.text = s.ToString();
		FinalScore.text = s.ToString();
		
		SetBestScore(s);
	}

	/// <summary>
	/// Best scores are kept per mode, under "BestScore_Mult_0" and "BestScore_Mult_1".
	/// </summary>
	void SetBestScore(int currScore)
	{
		if(currScore > PlayerPrefs.GetInt(("BestScore_Mult_"+GameMode.ToString()) , 0))
		{
			PlayerPrefs.SetInt(("BestScore_Mult_"+GameMode.ToString()) , currScore);
		}
		BestScore.text = PlayerPrefs.GetInt(("BestScore_Mult_"+GameMode.ToString()) , 0).ToString();
	}

	public void _Restart_Btn()
	{
		tno.Send("EveryoneRestart" , Target.All);
	}

	/// <summary>
	/// Clears Ready before reloading, so the new round waits for every player again. The fade has
	/// 0.35 s to play before TNManager loads the level.
	/// </summary>
	[RFC]
	public void EveryoneRestart()
	{
		TNet.TNManager.SetPlayerData("Ready" , false);
		StartCoroutine(RplayWait(Application.loadedLevelName));
	}

	IEnumerator RplayWait(string LoadLevelName)
	{
		GameObject.Find("Fader").GetComponent<Animator>().SetBool("FI" , true);
		yield return new WaitForSeconds(0.35f);
		TNManager.LoadLevel(LoadLevelName);
	}

	int Tcounter;
	public Text Score;
	/// <summary>
	/// Adds one point per second while any player is alive. In elimination it stops once the local
	/// player is gone. When no player remains, the music drops.
	/// </summary>
	IEnumerator Local_TimeCounter()
	{
		yield return new WaitForSeconds(1f);
		if(AlivePlayers.Length > 0)
		{
			Tcounter ++;
			Score.text = Tcounter.ToString();
			if(GameMode == 0)
			{
				StartCoroutine (Local_TimeCounter ());
			}else if(GameMode == 1 && MyPlayer != null)
			{
				StartCoroutine (Local_TimeCounter ());
			}
		}else
		{
			MusicPlayer.GetComponent<MusicManager>().FullToHalf();
		}
	}

	public GameObject SettingsPanel;
	public GameObject SettingsBtn;

	/// <summary>
	/// On open, stores the current mode so that closing the panel by any button can detect a
	/// change.
	/// </summary>
	public void _settings_Btn()
	{
		SensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity" , 0.5f)*100f;

		if(SettingsPanel.activeSelf)
		{
			SettingsPanel.SetActive(false);
			CheckIfGameModeChanged();
		}else
		{
			SettingsPanel.SetActive(true);
			SettingsGameModeFirstTake();
			PrevGamemode = PlayerPrefs.GetInt("GameMode" , 0);
		}
	}

	public void _settings_OK_Btn()
	{
		PlayerPrefs.SetFloat("Sensitivity" , SensitivitySlider.value/100f);
		SettingsPanel.SetActive(false);
		CheckIfGameModeChanged();
	}

	public void _settings_Cancel_Btn()
	{
		SettingsPanel.SetActive(false);
		CheckIfGameModeChanged();
	}

	/// <summary>
	/// Any change to the game mode restarts every client so the new mode applies.
	/// </summary>
	private void CheckIfGameModeChanged()
	{
		if(PrevGamemode != PlayerPrefs.GetInt("GameMode" , 0))
		{
			_Restart_Btn();
		}
	}

	public Slider SensitivitySlider;
	public Text SensitivityValueTxt;

	public Text ShadowEnabledTxt;
	public Color EnabledColor;

	public void _Shadow_Toggle_Btn()
	{
		if(PlayerPrefs.GetInt("ShadowToggle" , 1) == 1)
		{
			PlayerPrefs.SetInt("ShadowToggle" , 0);
		}else
		{
			PlayerPrefs.SetInt("ShadowToggle" , 1);
		}
		updateShadowState();
	}

	/// <summary>
	/// Shadows come from the players' light layer mask. An empty LayerMask turns them off, and the
	/// label greys out.
	/// </summary>
	private void updateShadowState()
	{
		if(PlayerPrefs.GetInt("ShadowToggle" , 1) == 1)
		{
			foreach(GameObject Each in AlivePlayers)
			{
				Each.GetComponent<PlayerScript_Multiplayer>().dl.Layer = mask;
			}
			ShadowEnabledTxt.text = "S h a d o w s";
			ShadowEnabledTxt.color = EnabledColor;

		}else
		{
			foreach(GameObject Each in AlivePlayers)
			{
				Each.GetComponent<PlayerScript_Multiplayer>().dl.Layer = new LayerMask();
			}
			ShadowEnabledTxt.text = "S h a d o w s";
			ShadowEnabledTxt.color = Color.grey;
		}
	}

	public Text contrlTxt;
	/// <summary>
	/// Cycles the stored type 0→1→2→3→0; any other stored value is left as it is.
	/// </summary>
	public void _Btn_ControlsToggle()
	{
		if(PlayerPrefs.GetInt("ControlsType" , 0) == 0)
		{
			PlayerPrefs.SetInt("ControlsType" , 1);
		}else if(PlayerPrefs.GetInt("ControlsType" , 0) == 1)
		{
			PlayerPrefs.SetInt("ControlsType" , 2);
		}else if(PlayerPrefs.GetInt("ControlsType" , 0) == 2)
		{
			PlayerPrefs.SetInt("ControlsType" , 3);
		}else if(PlayerPrefs.GetInt("ControlsType" , 0) == 3)
		{
			PlayerPrefs.SetInt("ControlsType" , 0);
		}
		updateControls();
	}
	/// <summary>
	/// Also writes the tip into Tips[0] so the tips text matches the chosen input.
	/// </summary>
	void updateControls()
	{
		if(PlayerPrefs.GetInt("ControlsType" , 0) == 0)
		{
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useJoyStick = false;
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useTilt = false;
			contrlTxt.text = "T o u c h - D r a g";
			TipsText.text = "Touch & Drag To Move";
			this.Tips[0] = "Touch & Drag To Move";
		}else if(PlayerPrefs.GetInt("ControlsType" , 0) == 1)
		{
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useJoyStick = true; 
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useTilt = false;
			contrlTxt.text = "J o y s t i c - R i g h t";
			TipsText.text = "Use Joystick To Move";
			this.Tips[0] = "Use Joystick To Move";
		}else if(PlayerPrefs.GetInt("ControlsType" , 0) == 2)
		{
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useJoyStick = true; 
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useTilt = false;
			contrlTxt.text = "J o y s t i c - L e f t";
			TipsText.text = "Use Joystick To Move";
			this.Tips[0] = "Use Joystick To Move";
		}else if(PlayerPrefs.GetInt("ControlsType" , 0) == 3)
		{
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useJoyStick = false; 
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().useTilt = true;
			MyPlayer.GetComponent<PlayerScript_Multiplayer>().calibrateAccelerometer();
			contrlTxt.text = "T i l t";
			TipsText.text = "Tilt your device To Move";
			this.Tips[0] = "Tilt your device To Move";
		}
	}

	public Text TipsText;
	public string[] Tips;

	public ColorDefiner[] CamColors;
	int PrevGamemode;
	public LayerMask mask;

	public Image ThemeBtnImg;
	public Sprite RandomColorSprite;

	/// <summary>
	/// -1 shows the random-theme sprite. A valid index shows that theme's fake colour at full
	/// alpha, Length shows black, and anything higher shows grey.
	/// </summary>
	private void RefreshThemeBtn()
	{
		int themeId = PlayerPrefs.GetInt("ThemeIndex" , -1);
		if(themeId == -1)
		{
			ThemeBtnImg.color = Color.white;
			ThemeBtnImg.sprite = RandomColorSprite;
		}else if(themeId < CamColors.Length)
		{
			ThemeBtnImg.sprite = null;
			ThemeBtnImg.color = new Color(CamColors[themeId].CamColor_Fake.r, 
			                              CamColors[themeId].CamColor_Fake.g, 
			                              CamColors[themeId].CamColor_Fake.b , 1);
		}else if(themeId == CamColors.Length)
		{
			ThemeBtnImg.sprite = null;
			ThemeBtnImg.color = Color.black;
		}else
		{
			ThemeBtnImg.sprite = null;
			ThemeBtnImg.color = Color.grey;
		}
	}

	int themeidStart;
	/// <summary>
	/// Reloads only the local client, since RplayWait is called directly rather than through an
	/// RFC.
	/// </summary>
	private void CheckIfThemeChanged()
	{
		if(themeidStart != PlayerPrefs.GetInt("ThemeIndex" , -1))
		{
			StartCoroutine(RplayWait(Application.loadedLevelName));
		}
	}

	public void _Change_Theme()
	{
	}
	/// <summary>
	/// Uses the synced index so every client gets the same background, player colours and enemy
	/// colour Z1Col. Greyscale is only switched on here.
	/// </summary>
	private void ThemeSetterAtStart()
	{
		Camera.main.backgroundColor = CamColors[SyncedColorIndex].CamColor;
		foreach(GameObject Each in AlivePlayers)
		{
			Each.GetComponent<PlayerScript_Multiplayer>().PlayerMask.GetComponent<SpriteRenderer>().color = CamColors[SyncedColorIndex].PlayerColor;
			Z1Col = CamColors[SyncedColorIndex].Z1;
			Each.GetComponent<PlayerScript_Multiplayer>().GlowInThis(CamColors[SyncedColorIndex].GlowInThis);
		}
		if(SyncedColorGreyscale)
		{
			Camera.main.GetComponent<Grayscale>().enabled = true;
		}
	}

	public GameObject[] Pickups;

	/// <summary>
	/// Pickups begin 15 s after the round starts.
	/// </summary>
	IEnumerator StartPickupSpawn()
	{
		yield return new WaitForSeconds(15f);
		StartCoroutine(SpawnPickup());
	}

	/// <summary>
	/// Spawns a pickup every 15–20 s at half enemy speed. In elimination, a roll of index 4 (the
	/// pickup respawnPickupSpawnClock uses) spawns nothing that tick.
	/// </summary>
	IEnumerator SpawnPickup()
	{
		if(AlivePlayers.Length != 0){
			int rnd = Random.Range(0 , AlivePlayers.Length);
			Vector3 spwnOffset = Random.insideUnitCircle.normalized * spawnDistance;
			Vector3 posFinal = AlivePlayers[rnd].transform.position + spwnOffset;
			Vector2 velFinal = ((Vector2)(AlivePlayers[rnd].transform.position - posFinal) * EnemySpeed/2f);
		
			int pid = Random.Range(0 , Pickups.Length);

			if(GameMode == 0)
			{
				TNManager.Instantiate(0 , "PickupObject" , Pickups[pid].name , false , posFinal , velFinal);
			}else if(GameMode == 1 && pid != 4 )
			{
				TNManager.Instantiate(0 , "PickupObject" , Pickups[pid].name , false , posFinal , velFinal);
			}
		}

		yield return new WaitForSeconds(Random.value*5f + 15f);
		StartCoroutine(SpawnPickup());
	}

	/// <summary>
	/// Spawns Pickups[4] every 20 s. The host starts this loop only in co-op.
	/// </summary>
	IEnumerator respawnPickupSpawnClock()
	{
		yield return new WaitForSeconds(20);

		int rnd = Random.Range(0 , AlivePlayers.Length);
		Vector3 spwnOffset = Random.insideUnitCircle.normalized * spawnDistance;
		Vector3 posFinal = AlivePlayers[rnd].transform.position + spwnOffset;
		Vector2 velFinal = ((Vector2)(AlivePlayers[rnd].transform.position - posFinal) * EnemySpeed/2f);
		TNManager.Instantiate(0 , "PickupObject" , Pickups[4].name , false , posFinal , velFinal);

		StartCoroutine(respawnPickupSpawnClock());
	}

	[RCC]
	static GameObject PickupObject(GameObject prefab , Vector3 pos , Vector2 vel)
	{
		GameObject go = TNet.UnityTools.Instantiate(prefab);
		go.transform.position = pos;
		go.GetComponent<Rigidbody2D>().velocity = vel;
		return go;
	}

	/// <summary>
	/// Tells the others to bring back their players; each client without a live player handles it
	/// in RespawnEveryone.
	/// </summary>
	public void TookRespawnPowerUp()
	{
		tno.Send("RespawnEveryone" , Target.Others);
	}

	/// <summary>
	/// Only a client whose player object is gone creates a new one. It then asks all clients to
	/// rescan players and restyle them.
	/// </summary>
	[RFC]
	public void RespawnEveryone()
	{
		if(MyPlayer == null)
		{
			CreatePlayer();
			tno.Send("refreshCall" , Target.All);
		}
	}

	/// <summary>
	/// Rescans players and reapplies the glow and SetMod, so a respawned player matches the others.
	/// </summary>
	[RFC]
	public void refreshCall()
	{
		AlivePlayerRefresh();
		foreach(GameObject Each in AlivePlayers)
		{
			Each.GetComponent<PlayerScript_Multiplayer>().GlowInThis(CamColors[SyncedColorIndex].GlowInThis);
			Each.GetComponent<PlayerScript_Multiplayer>().SetMod();
		}
	}

	public GameObject VictoryTxt;

	/// <summary>
	/// Shows victory when the local player is the last one left; otherwise plays the FadeUp
	/// animation.
	/// </summary>
	public void ShowEliminated()
	{
		if(AlivePlayers.Length == 1 && AlivePlayers[0] == MyPlayer)
		{
			VictoryTxt.SetActive(true);
		}
		if(AlivePlayers.Length != 1)
		{
			FadeUp.GetComponent<Animator>().SetTrigger("MoneyAdd");
		}
	}

	public int poisoned;
	/// <summary>
	/// A counter, so overlapping poisonings stack. The effect ends only when the last 20 s timer
	/// runs out.
	/// </summary>
	public void Poisoned()
	{
		poisoned ++;
		StartCoroutine(PoisonedStart());
	}

	IEnumerator PoisonedStart()
	{
		MusicPlayer.GetComponent<MusicManager>().FinalPitch = 0.8f;
		// With clear flags set to Nothing, frames are drawn over old ones, leaving trails; pitch
		// also drops to 0.8 until the effect ends.
		Camera.main.clearFlags = CameraClearFlags.Nothing;
		yield return new WaitForSeconds(20f);
		poisoned --;
		if(poisoned <= 0)
		{
			Camera.main.clearFlags = CameraClearFlags.SolidColor;	
			MusicPlayer.GetComponent<MusicManager>().FinalPitch = 1f;
		}
	}

	public GameObject SettingsGamemodeBtn;
	/// <summary>
	/// Only the host sees the game mode button, because the mode comes from the host's prefs.
	/// </summary>
	private void SettingsGameModeFirstTake()
	{
		if(Me)
		{
			SettingsGamemodeBtn.SetActive(true);
		}else
		{
			SettingsGamemodeBtn.SetActive(false);
		}
		setTextGameMode();
	}

	/// <summary>
	/// Switches the stored mode between 0 and 1, resetting any value of 1 or more to 0.
	/// </summary>
	public void _SwitchGameMode()
	{
		if(PlayerPrefs.GetInt("GameMode" , 0) < 1)
		{
			PlayerPrefs.SetInt("GameMode" , (PlayerPrefs.GetInt("GameMode" , 0))+1);
		}else
		{
			PlayerPrefs.SetInt("GameMode" , 0);
		}
		setTextGameMode();
	}

	private void setTextGameMode()
	{
		switch(PlayerPrefs.GetInt("GameMode" , 0))
		{
		case 0 :{ SettingsGamemodeBtn.transform.GetChild(0).GetComponent<Text>().text = "Co - op";break;}
		case 1 :{ SettingsGamemodeBtn.transform.GetChild(0).GetComponent<Text>().text = "E l i m i n a t i o n";break;}
		}
	}
}
