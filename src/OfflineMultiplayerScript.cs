/*
 * Runs the local-network lobby screen with one persistent instance that either hosts a TNet server
 * or joins the first server the lobby client knows, then lists connected players and the chosen
 * game mode. Hosting starts a server, connects to it and switches the buttons to the host set.
 * OnConnect then joins channel 0, and OnDisconnect switches the buttons back. When the host
 * presses Done with at least one other player, it closes the channel, renames the server to
 * ServerClosed and loads Horde_MP through TNManager. The game mode is kept in PlayerPrefs under
 * GameMode and alternates between 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TNet;

[ExecuteInEditMode]
public class OfflineMultiplayerScript : TNEventReceiver {

	/// <summary>
	/// Holds the first instance that ran Awake in play mode; any later copy destroys its own
	/// GameObject, so the screen survives scene loads without duplicates.
	/// </summary>
	static OfflineMultiplayerScript mInst = null;

	public Text ShowMessage;
	public Text WhosGame;
	public Text WaitingToJoinMsg;

	/// <summary>
	/// Eased each frame toward 1 while the lobby knows of a server and toward 0 otherwise.
	/// </summary>
	float mAlpha = 0f;

	public Button HostBtn;
	public Button JoinButton;
	public Button StopBtn;
	public Button DoneBtn;
	public Button HelpBtn;

	public GameObject ConnectionPanel;
	public GameObject MultiplayerHelpPanel;

	/// <summary>
	/// Set once the ServerClosed name has been acted on, so Update starts RplayWait only once.
	/// </summary>
	bool doneCon;

	public Text PlayerListDisplay;

	public GameObject ButtonGameMode;

	/// <summary>
	/// Server's listening TCP port.
	/// </summary>

    public int serverTcpPort = 5127;

	string mAddress = "127.0.0.1";

	/// <summary>
	/// Cleared when the host closes the game in _Btn_ConnectionDone.
	/// </summary>
	public bool ServerOpen = true;

	public Text GameModeBtnTxt;

	void Awake ()
	{
		if (Application.isPlaying)
		{
			// Ensure this script persists
			if (mInst == null)
			{
				mInst = this;
				DontDestroyOnLoad(gameObject);
			}
			else Destroy(gameObject);
		}

		// The help panel opens by itself only on the first run, and the flag is saved at once so
		// later launches start with it hidden.
		if (PlayerPrefs.GetInt("MultiplayerHelpSeen", 0) == 0)
		{
			MultiplayerHelpPanel.SetActive(true);
			PlayerPrefs.SetInt("MultiplayerHelpSeen", 1);
		}
		else MultiplayerHelpPanel.SetActive(false);
	}


	void Start ()
	{
		if (Application.isPlaying)
		{
			TNet.Tools.ResolveIPs(null);

			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			StartCoroutine(RefreshPlayerList());

			TNManager.playerName = PlayerPrefs.GetString("MP_PlayerName","Noobie");
		}


		setTextGameMode();
	}
	
	void Update ()
	{
		if (Application.isPlaying)
		{
			float target = TNLobbyClient.knownServers.list.size == 0 ? 0f : 1f;
			mAlpha = UnityTools.SpringLerp(mAlpha, target, 8f, Time.deltaTime);
		}

        List<ServerList.Entry> serverList = TNLobbyClient.knownServers.list;

		// Only the first known server is looked at: Join is enabled when its name is Game Server,
		// and any other name, ServerClosed included, disables it. With no known servers the button
		// and label keep their last state.
		if(JoinButton != null && serverList.size > 0){
			if(serverList[0].name == "Game Server"){
				JoinButton.interactable = true;
				WhosGame.text = serverList[0].name + "'s Game";
			}else{
				JoinButton.interactable = false;
				WhosGame.text = "No Games Found";
			}
		}

		// The host renames its server to ServerClosed in _Btn_ConnectionDone; a client already in
		// a channel that sees that name on the first entry starts RplayWait, guarded by doneCon.
		if(serverList.size > 0 && serverList[0].name == "ServerClosed" && TNManager.isInChannel){
			if(!doneCon){
				doneCon = true;
				StartCoroutine(RplayWait("Horde_MP"));
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape)) {
			_BtnExitMultiplayer();
		}
	}

	void _BtnExitMultiplayer(){
		// Escape toggles the first child of _MpExit, and on opening, that child's first two
		// children are wired as Cancel and Okay.
		GameObject canvasExit = GameObject.Find("_MpExit");
		if (canvasExit.transform.GetChild(0).gameObject.activeSelf) {
			canvasExit.transform.GetChild(0).gameObject.SetActive (false);
		} else {
			canvasExit.transform.GetChild(0).gameObject.SetActive (true);
			var btnCancel = canvasExit.transform.GetChild(0).GetChild(0).GetComponent<Button> ();
			var btnOkay = canvasExit.transform.GetChild(0).GetChild(1).GetComponent<Button> ();
			// Listeners from an earlier opening are dropped, so one click runs each handler once.
			btnCancel.onClick.RemoveAllListeners();
			btnOkay.onClick.RemoveAllListeners();
			btnCancel.onClick.AddListener(()=>{_Btn_Cancel_ExitMultiplayer(canvasExit);});
			btnOkay.onClick.AddListener(()=>{_Btn_Okay_ExitMultiplayer();});
		}
	}

	public void _Btn_Cancel_ExitMultiplayer(GameObject g){
		g.transform.GetChild (0).gameObject.SetActive (false);
	}

	public void _Btn_Okay_ExitMultiplayer(){
		Application.LoadLevel ("horde");
	}

	/// <summary>
	/// Redraws the list every 0.5 seconds and reschedules itself only while ConnectionScene is
	/// loaded, so the loop stops once another scene is loaded even though this object persists.
	/// </summary>
	IEnumerator RefreshPlayerList(){
		yield return new WaitForSeconds(0.5f);

		ConnectedPlayerNamesRefresh();

		if(Application.loadedLevelName == "ConnectionScene"){
			StartCoroutine(RefreshPlayerList());
		}
	}

	void ConnectedPlayerNamesRefresh(){
		if(TNManager.isInChannel){
			// The local name leads, then one line per entry in TNManager.players; e.g. two entries
			// give three lines.
			string names = TNManager.player.name;
			foreach (Player player in TNManager.players){
				names = names +"\n"+ player.name;
			}

			PlayerListDisplay.text = names;
		}
	}

	public void _Btn_CreateServer ()
	{
		// The UDP port is random in [10000, 40000), since the integer Random.Range excludes its
		// maximum, while TCP always uses serverTcpPort.
		int udpPort = Random.Range(10000, 40000);
		TNLobbyClient lobby = GetComponent<TNLobbyClient>();

		// Without a lobby client the shorter Start overload is used; with one, the lobby's remote
		// port and its UDP or TCP kind are passed as well.
		if (lobby == null)
		{
			if (TNServerInstance.Start(serverTcpPort, udpPort, "server.dat", true))
			{
				TNManager.Connect();
			}
		}
		else
		{
            TNServerInstance.Type type = lobby is TNUdpLobbyClient ?
				TNServerInstance.Type.Udp :
				TNServerInstance.Type.Tcp;

			if (TNServerInstance.Start(serverTcpPort, udpPort, lobby.remotePort, "server.dat", type, true))
			{
				TNManager.Connect();
			}
		}
		// The host layout is applied whether or not either Start call succeeded.
		HostBtn.gameObject.SetActive(false);
		JoinButton.gameObject.SetActive(false);
		StopBtn.gameObject.SetActive(true);
		DoneBtn.gameObject.SetActive(true);
		HelpBtn.gameObject.SetActive(true);
		WaitingToJoinMsg.gameObject.SetActive(true);
		WhosGame.color = Color.clear;
		ButtonGameMode.SetActive(true);
	}

	public void _Btn_Join ()
	{

		List<ServerList.Entry> list = TNLobbyClient.knownServers.list;

		if (list.size > 0)
		{
			ServerList.Entry server = list[0];
			TNManager.Connect(server.internalAddress, server.internalAddress);
            ConnectionPanel.GetComponent<Animator>().SetTrigger("ConnectionDone");
		}
	}



	public void _Btn_Disconnect (){
		TNManager.Disconnect();
	}

	public void _Btn_StopServer (){
		TNServerInstance.Stop();
		ShowMessage.text = "Server stopped";
		ButtonGameMode.SetActive(false);
	}

	protected override void OnConnect (bool success, string message)
	{
		Debug.Log("Connected: " + success + " " + message + " (Player ID #" + TNManager.playerID + ")");
		// Every connection joins channel 0, the channel that _Btn_ConnectionDone later closes.
		TNManager.JoinChannel(0, false, false);

		// If this is not a locally hosted server, try to open UDP ports
		if (!TNServerInstance.isLocal)
		{
			// The client port is random in [10000, 50000).
			int udpPort = Random.Range(10000, 50000);
			TNManager.StartUDP(udpPort);
		}

		Debug.Log(TNServerInstance.serverName);       
	}

	protected override void OnDisconnect ()
	{
		Debug.Log("Disconnected");
        // Reverses the host layout set in _Btn_CreateServer, bringing back Host and Join.
        HostBtn.gameObject.SetActive(true);
        JoinButton.gameObject.SetActive(true);
        StopBtn.gameObject.SetActive(false);
        DoneBtn.gameObject.SetActive(false);
        HelpBtn.gameObject.SetActive(false);
        WaitingToJoinMsg.gameObject.SetActive(false);
        ButtonGameMode.SetActive(false);

	}

    protected override void OnJoinChannel(int channelID, bool success, string msg)
    {
        Debug.Log("Joined channel #" + channelID + " " + success + " " + msg);
    }


	protected override void OnLeaveChannel(int channelID)
	{
		Debug.Log("Left channel #" + channelID);
    }

	public void _Btn_ConnectionDone(){

		// Adding 1 counts the local player, so the game starts only with at least one other
		// player; e.g. Count 0 gives 1 and nothing happens.
		if(TNManager.players.Count + 1 > 1){
			ConnectionPanel.GetComponent<Animator>().SetTrigger("ConnectionDone");
			TNManager.CloseChannel();
			// This name is what Update on the clients checks for on the first known server.
			TNServerInstance.serverName = "ServerClosed";
			ServerOpen = false;

        GameObject.Find("Fader").GetComponent<Animator>().SetBool("FI", true);

			Debug.Log("Server Closed");

			TNManager.LoadLevel("Horde_MP");
		}
	}

	IEnumerator RplayWait(string LoadLevelName){
        yield return null;
	}

    public void _SwitchGameMode()
    {
        // GameMode alternates 0 → 1 → 0: any stored value of 1 or more resets to 0, and a negative
        // value steps up by one.
        if(PlayerPrefs.GetInt("GameMode",0) <1){
            PlayerPrefs.SetInt("GameMode", PlayerPrefs.GetInt("GameMode",0) +1);
        }else{
            PlayerPrefs.SetInt("GameMode",0);
        }

        setTextGameMode();
    }

	void setTextGameMode(){
		// Values other than 0 and 1 leave the button text unchanged.
		switch (PlayerPrefs.GetInt("GameMode",0))
		{
		case 0:
			GameModeBtnTxt.text = "Co - op";
			break;
		case 1:
			GameModeBtnTxt.text = "Elimination";
			break;
		}
	}

	public void _Btn_Help(){
		MultiplayerHelpPanel.SetActive(true);
	}

	public void _Btn_Help_Close(){
		MultiplayerHelpPanel.SetActive(false);
	}
}
