/*
 * Runs the game's network session from menu to round end. Start restores the saved names, address
 * and map from PlayerPrefs. The GUI windows or the public CreateServer and ConnectToAServer
 * methods then open a Unity legacy-network server or client on port 26500. Each frame, Update on
 * the server counts living players in PlayerDatabase and moves a shared round state (commencing,
 * in progress, ending) forward, pushing every change to peers through the RPC methods at the
 * bottom. Clients only mirror those flags and run the same countdowns locally. OnGUI draws one of
 * three windows, chosen by whether this peer is disconnected, the server or a client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerManagerScript : MonoBehaviour {
	
	private string titleMessage = "Glow Multiplayer Prototype";	
	
	//Connection window variables
	private string ipAddress;
	private string port;
	private string connectToIP;
	private int connectionPort;
	/// <summary>
	/// Passed to Network.InitializeServer as the connection limit.
	/// </summary>
	private int maxPlayers = 10;
	private bool useNAT;
	/// <summary>
	/// Set by the connect window's first two buttons. While both are false, that window shows its
	/// top menu.
	/// </summary>
	public bool iWantToSetUpAServer;
	public bool iWantToConnectToAServer;
	
	public string playerName;
	public string serverName;
	public string serverNameForClient;
	/// <summary>
	/// Index into Levels, Spawn_Managers and levelThumbnails, so those arrays must line up and have
	/// the same length.
	/// </summary>
	public int selectedLevel;
	
	private int connectionWindowWidth = 400;
	private int connectionWindowHeight = 280;
	private int buttonHeight = 60;
	private Rect connectionWindowRect;
	private int leftIndent;
	private int topIndent;
	
	//Server shutdown window variables 
	private int serverShutDownWindowWidth = 300;
	private int serverShutDownWindowHeight = 150;
	private Rect serverShutDownWindowRect;
	private int serverShutDownWindowLeftIndent = 10;
	private int serverShutDownWindowTopIndent = 10;
	
	
	//Client shutdown window variables
	private int clientDiscWindowWidth = 300;
	private int clientDiscWindowHeight = 170;
	private Rect clientDiscWindowRect;
	public bool clientDiscWindowVisible;
	
	public GameObject ServerCamera;
	
	//Collections
	public GameObject[] Levels;
	/// <summary>
	/// Spawn manager prefabs, one per level. Only clients instantiate one.
	/// </summary>
	public GameObject[] Spawn_Managers;
	public Texture[] levelThumbnails;
	
	private GameObject loadedLevel;
	private GameObject loadedSpawnManager;
	
	//Player name sync manager
	public GameObject NameManager;
	private GameObject loadedNameManager;
	 
	/// <summary>
	/// On clients this is only ever set through the InformPlayerOfRoundProgress RPC. The server
	/// sets it in Update.
	/// </summary>
	public bool RoundIsInProgress;
	public bool RoundCommencing;
			
	/// <summary>
	/// Seconds counted down by RoundStartCountDown before a started round counts as in progress and
	/// stats are reset.
	/// </summary>
	public float RoundStartDelay = 10;
	public float RoundStartCountDown;
	public bool RoundEnding;
	/// <summary>
	/// Seconds the winner is announced before the round is closed and the winner's RPC is sent.
	/// </summary>
	public float RoundEndDelay = 5;
	public float RoundEndCountDown;
	
	private int iCounter;
	private int pCounter;
	
	/// <summary>
	/// Position of the winner in PlayerDatabase.PlayerList. It is looked up again by name before
	/// use.
	/// </summary>
	private int winningPlayerIndex;
	
	private int playerCounter;
	public int numberOfAlivePlayers;
	
	/// <summary>
	/// Empty means no winner has been chosen yet. The server uses this to send the win announcement
	/// only once per round.
	/// </summary>
	private string winningPlayer;
	
	private float roundStart;
	public float roundTimer;
	
	private float timeBetweenRounds;
	
	//Sever can spawn it's player when 2 or more players are connected...
	private int numberOfPlayersReadyToConnect;
	private List<NetworkPlayer> playersReadyToConnect = new List<NetworkPlayer>();
	
	private bool ServerIsSpawned;
	
	private bool ShowOptions;
	public float sensitivitySliderValue;
	public float volumeSliderValue;
		
	public int crosshairIndex;
	public Texture[] crosshairs;
	
	private int resolutionIndex;
	private int qualityIndex;
	/// <summary>
	/// Set by the resolution and quality arrows. It shows the Apply button until the settings are
	/// applied.
	/// </summary>
	private bool graphicsChanged;
	
	private GameObject[] deadCharBodiesArray;
	
	private bool toggleGUI;
	
	private NetworkConnectionError connectionError;
	private bool displayConnectionError;
	
	private bool displayServerAdvice;
	
	private PlayerDatabase dataScript;
	
	public MenuCameraBehaviour menuCameraScript;
	
	//----------------------------------------------------
	
	void Start () {
		
		// An empty stored value is treated as unset, so first runs get a default name.
		serverName = PlayerPrefs.GetString("serverName");
		if(serverName == string.Empty)
		{
			serverName = "Server";
		}
		
		playerName = PlayerPrefs.GetString("playerName");
		if(playerName == string.Empty)
		{
			playerName = "Player";
		}
		
		
		connectToIP = PlayerPrefs.GetString("connectToIP");
		if(connectToIP == string.Empty)
		{
			connectToIP = "127.0.0.1";
		}
		
		
		// GetInt returns 0 when nothing is stored, so the first level is the default.
		selectedLevel = PlayerPrefs.GetInt("selectedLevel");
		
		Screen.lockCursor = false;
		
		dataScript = GetComponent<PlayerDatabase>();
		
		menuCameraScript = GameObject.Find("MenuCamera").GetComponent<MenuCameraBehaviour>();
		
		// Countdowns start full and are refilled to these delays each time they finish.
		RoundStartCountDown = RoundStartDelay;
		RoundEndCountDown = RoundEndDelay;
		
		winningPlayer = string.Empty; 
		
		graphicsChanged = false;
		
	}
	
	/// <summary>
	/// Opens a server and builds the selected map without a spawn manager, since the server has no
	/// player of its own. The map index arrives as a float and is truncated, so 2.9 selects level
	/// 2. It also swaps the 3D menu for a server camera, saves the name and map, and turns on the
	/// hint that two players are needed.
	/// </summary>
	public void CreateServer(string newServerName, float newMapIndex)
	{
		serverName = newServerName;
		
		selectedLevel = (int)newMapIndex;
		
		connectionPort = 26500;
				
		Network.InitializeServer(maxPlayers, connectionPort, useNAT);
		
		//Instantiate the game level for the server
		InstantiateLevel(false);
		
		GameObject ServerCamClone = Instantiate(ServerCamera, Vector3.zero, Quaternion.identity) as GameObject;
		ServerCamClone.name = "ServerCamera";
			
		Destroy(GameObject.Find("Menu3D"));
		
		PlayerPrefs.SetString("serverName", serverName);		
		PlayerPrefs.SetInt("selectedLevel", selectedLevel);
		
		RenderSettings.fogDensity = 0.003f;
		
		GameObject.Find("SoundManager").GetComponent<SoundManager>().StopMenuTheme();
		
		displayServerAdvice = true;
	}
	
	/// <summary>
	/// Starts a client connection to newIP on port 26500 and saves the entered values for the next
	/// launch. The level is built later, when the server answers through
	/// TellPlayerServerNameAndMap.
	/// </summary>
	public void ConnectToAServer(string newPlayerName, string newIP)
	{
		playerName = newPlayerName;
		connectToIP = newIP;
		connectionPort = 26500;
		
		// An empty name becomes "Player", so the following check always passes.
		if (playerName == string.Empty) {
			playerName = "Player";
		}
					
		if (playerName != string.Empty) {
			Network.Connect(connectToIP, connectionPort);
						
			PlayerPrefs.SetString("playerName", playerName);
			PlayerPrefs.SetString("connectToIP", connectToIP);
			PlayerPrefs.SetInt("connectionPort", connectionPort);
			
			GameObject.Find("SoundManager").GetComponent<SoundManager>().StopMenuTheme();
			GameObject.Find("SoundManager").GetComponent<SoundManager>().StartGameTheme();
		}			
	}
		 
	// Update is called once per frame
	void Update () {
		//Toggle client disconnect window
		if (Input.GetKeyDown(KeyCode.Escape)) {
			//This is just to make sure that the server does'nt invoke the disconnect menu, I know, it's rough....
			if(Network.peerType == NetworkPeerType.Server)
			{
				Screen.lockCursor = false;
			}
			
			else if(Network.peerType == NetworkPeerType.Client)
			{
			// Assumes a GameObject named SpawnManager exists, which clients get from
			// InstantiateLevel(true).
			SpawnScript spawnScript = GameObject.Find("SpawnManager").GetComponent<SpawnScript>();
			// The window is kept closed while the player has just connected or has been destroyed.
			if(spawnScript.justConnectedToServer || spawnScript.iAmDestroyed)
			{
				clientDiscWindowVisible = false;
			}
			
			else
			{
				clientDiscWindowVisible = !clientDiscWindowVisible;
				
				// Closing or opening the window always returns it to its main page rather than the
				// options page.
				ShowOptions = false;
			}
			}
		}
		

		
		//Round start delay
		if(RoundCommencing)
		{
			// A round that ends during its start countdown cancels the countdown and refills it.
			if(RoundEnding)
			{
				RoundCommencing = false;
				RoundStartCountDown = RoundStartDelay;
			}
			
			else
			{
			// Frame-rate independent: with the 10 s delay, 600 frames of 1/60 s bring it to 0.
			RoundStartCountDown -= 1 * Time.deltaTime;
		
			if(RoundStartCountDown <= 0)
			{
				if(Network.peerType == NetworkPeerType.Server)
				{
					transform.GetComponent<ChatWindow>().SendChatMessage("Round is in Progress", "Server");
				}
				
				RoundCommencing = false;
				RoundStartCountDown = RoundStartDelay;
				
				// Every peer that got InformPlayersRoundIsStarting resets its stats when its own
				// countdown runs out.
				dataScript.ResetStats();
			}
			}
		}
		
		//Round end delay
		if(RoundEnding)
		{
			// Only the server's copy of this countdown decides when the round closes.
			// TellEveryoneWhoWon clears RoundEnding on every peer, which stops it on clients.
			RoundEndCountDown -= 1 * Time.deltaTime;
		}
			
		//Round timer on playing people
		if(RoundIsInProgress && !RoundEnding)
		{
			// Measured from the time set by InformPlayersRoundIsStarting and frozen while the
			// round is ending.
			roundTimer = Time.time - roundStart;
		}
		
			
		//Detect and declare round winners
		if (Network.peerType == NetworkPeerType.Server){
			
			// With an empty list the alive count keeps its last value instead of dropping to zero.
			if(dataScript.PlayerList.Count > 0)
			{
			playerCounter = 0;
			
			for( int i = 0; i < dataScript.PlayerList.Count; i++)
			{
				if(!dataScript.PlayerList[i].playerIsDead)
				{
					playerCounter++;
				}				
			}
			
			numberOfAlivePlayers = playerCounter;
			}
			
			// A round can run while at least one player is alive, or start once two are waiting to
			// spawn.
			if((numberOfPlayersReadyToConnect >= 2) || (numberOfAlivePlayers >= 1))
			{	
			
				// The round is over when at most one player is alive and nobody is still waiting
				// to spawn. For example, 3 players with 2 dead gives 1 alive and 0 waiting, which
				// ends the round.
				if((numberOfAlivePlayers <= 1) && (numberOfPlayersReadyToConnect == 0))
				{
					
					if(RoundIsInProgress)
					{
				
					if(winningPlayer == string.Empty)
					{
						// The loop overwrites on each living entry, so the last living player in
						// the list is the one chosen.
						pCounter = 0;
						
						while (pCounter < dataScript.PlayerList.Count)
						{
							if(!dataScript.PlayerList[pCounter].playerIsDead)
							{
								winningPlayer = dataScript.PlayerList[pCounter].playerName;
								
								winningPlayerIndex = pCounter;
							}
							
							pCounter++;
						}
						
						// This must be sent before InformPlayersRoundIsEnding, because
						// TellEveryoneWhoWon clears RoundEnding and would otherwise undo it.
						networkView.RPC("TellEveryoneWhoWon", RPCMode.All, winningPlayer);
						
						transform.GetComponent<ChatWindow>().SendChatMessage(winningPlayer + " Wins the round.", "Server");
						
						networkView.RPC("InformPlayersRoundIsEnding", RPCMode.All);
					}
				
					// Reached on later frames once the 5 s end countdown has run out on the
					// server.
					if(RoundEndCountDown <= 0)
					{					
						RoundEnding = false;
						RoundEndCountDown = RoundEndDelay;
						
						
						//Players who left since the win shift the list, so find the winner again
						winningPlayerIndex = dataScript.PlayerList.FindIndex(p => p.playerName == winningPlayer);
						// A winner who has left by now is not found, and the destroy RPC is
						// skipped.
						if(winningPlayerIndex >= 0)
							networkView.RPC("DestroyWinningPlayerAndIncreaseHisScore", RPCMode.All, dataScript.PlayerList[winningPlayerIndex].networkPlayer, winningPlayer);
						
						RoundIsInProgress = false;
						RoundCommencing = false;
						
						// Sent to others because the server already set its own flag.
						networkView.RPC("InformPlayerOfRoundProgress", RPCMode.Others, RoundIsInProgress);
	
						winningPlayer = string.Empty;
						
						// An empty winner tells every peer to clear the announcement and age the
						// dead bodies by one round.
						networkView.RPC("TellEveryoneWhoWon", RPCMode.All, winningPlayer);
					}
					}
				
				}
				
				else
				{
					// Start a new round only once. Later frames with enough players fall through
					// here without action.
					if(RoundIsInProgress != true)
					{	
						transform.GetComponent<ChatWindow>().SendChatMessage("Round is Starting.", "Server");
					
						RoundIsInProgress = true;
				
						networkView.RPC("InformPlayerOfRoundProgress", RPCMode.Others, RoundIsInProgress);
						
						// Sent to all peers, the server too, so each one starts its own start
						// countdown.
						networkView.RPC("InformPlayersRoundIsStarting", RPCMode.All);
					}
				}
				
		}
	
		else 
		{
				// Nobody alive and fewer than two waiting: an open round is closed without a
				// winner.
				if(RoundIsInProgress == true)
			{
				
				transform.GetComponent<ChatWindow>().SendChatMessage("Round has Ended.", "Server");
				
			RoundIsInProgress = false;
				
				networkView.RPC("InformPlayerOfRoundProgress", RPCMode.Others, RoundIsInProgress);
			}
		}}
		
			
			
		
	}
	
	
	
	/// <summary>
	/// Draws the connection window body: a top menu, then a server setup or client connect page,
	/// picked by the two iWantTo flags. Unity calls it from GUILayout.Window inside OnGUI, possibly
	/// more than once per frame, so buttons act only on the click frame.
	/// </summary>
	void ConnectWindow (int windowID)
	{
		//Space from top of window
		GUILayout.Space (15);
			
		//Server buttons 
		if (!iWantToSetUpAServer && !iWantToConnectToAServer) {
			
			//Show server button
			if (GUILayout.Button ("Setup a server", GUILayout.Height (buttonHeight)))
				iWantToSetUpAServer = true;
			
			GUILayout.Space (10);
			
			//Client buttons 
			if (GUILayout.Button ("Connect to a Server", GUILayout.Height (buttonHeight)))
				iWantToConnectToAServer = true;
				
				GUILayout.Space(10);
				
				// The exit button is hidden in the web player and in the editor, where
				// Application.Quit has no effect.
				if(!Application.isWebPlayer)
				{
					if(!Application.isEditor)
					if (GUILayout.Button ("Exit Prototype", GUILayout.Height (buttonHeight)))
					Application.Quit ();	
				}
				
				
		}
	
		//Server setup
		if (iWantToSetUpAServer) {
			
			GUILayout.Label ("Enter a name for your Server");
			serverName = GUILayout.TextField (serverName);
			
			connectionPort = 26500;
			
			GUILayout.Space (5);
			
			GUILayout.Label("Select Map");
			// One thumbnail per level, four per row. The chosen index goes straight into
			// selectedLevel.
			selectedLevel = GUILayout.SelectionGrid (selectedLevel, levelThumbnails, 4);
			
			GUILayout.Space (5);
			
			//Start a new server 
			if (GUILayout.Button ("Create Server", GUILayout.Height (30))) {
				
				// Same steps as CreateServer, apart from the music and the two-player hint, and it
				// also leaves the setup page.
				Network.InitializeServer (maxPlayers, connectionPort, useNAT);
				
				//Instantiate the game level for the server
				InstantiateLevel(false);
				
				GameObject ServerCamClone = Instantiate(ServerCamera, Vector3.zero, Quaternion.identity) as GameObject;
				ServerCamClone.name = "ServerCamera";
							
				Destroy(GameObject.Find("Menu3D"));
				
				PlayerPrefs.SetString("serverName", serverName);		
				PlayerPrefs.SetInt("selectedLevel", selectedLevel);
				
				iWantToSetUpAServer = false;
				
				RenderSettings.fogDensity = 0.003f;

			}
				GUILayout.Space (5);
			//Cancel and return to server selection screen
			if (GUILayout.Button ("Go Back", GUILayout.Height (30)))
				iWantToSetUpAServer = false;
			
		}
		
	
		//Client setup
		if (iWantToConnectToAServer) {
			GUILayout.Label ("Enter your player Name");
			playerName = GUILayout.TextField (playerName);
			
			GUILayout.Space (5); 
			
			GUILayout.Label ("Enter the Server IP");
			
			GUILayout.BeginHorizontal();
			connectToIP = GUILayout.TextField (connectToIP);
			
			if(GUILayout.Button("Local", GUILayout.Height(20), GUILayout.Width(50)))
			{
				// Fills in the loopback address for testing against a server on the same machine.
				connectToIP = GUILayout.TextField("127.0.0.1");
			}
			GUILayout.EndHorizontal();
			
			
			GUILayout.Space (5);
			
			connectionPort = 26500;
			
			if (GUILayout.Button ("Connect to Server", GUILayout.Height (25))) {
				
				if (playerName == string.Empty) {
					playerName = "Player";
				}
				
				// Always true after the default name above.
				if (playerName != string.Empty) {
					Network.Connect (connectToIP, connectionPort);
					
					PlayerPrefs.SetString ("playerName", playerName);
					PlayerPrefs.SetString("connectToIP", connectToIP);
					PlayerPrefs.SetInt("connectionPort", connectionPort);
				}
			}
			
			GUILayout.Space (5);
			//Cancel and return to server selection screen 
			if (GUILayout.Button ("Go Back", GUILayout.Height (25)))
				iWantToConnectToAServer = false;
			
		}
		
	}
	
	//Server shut down window function
	void ServerShutDownWindow (int windowID)
	{
		GUILayout.Label ("Server Name: "+serverName);
		GUILayout.Label ("Server IP: "+ Network.player.ipAddress);
		GUILayout.Label ("Number of Players connected: "+Network.connections.Length);
		
		if(Network.connections.Length >= 1)
			GUILayout.Label ("Average Ping: "+Network.GetAveragePing (Network.connections[0]));
			
		if (GUILayout.Button ("Shutdown Server"))
		{	
			// The scene reload is requested before disconnecting. LoadLevel takes effect at the
			// end of the frame, so Disconnect still runs now.
			Application.LoadLevel("GameScene");
			
			Network.Disconnect();
		}
	}
	
		
	//Destroy this character and the GUI attached
	void DestroySpawnedServercharacter()
	{
		RenderSettings.fogDensity = 0.003f;
		
		Destroy(loadedSpawnManager);		
		
		GameObject.FindGameObjectWithTag("ServerCamera").GetComponentInChildren<Camera>().enabled = true;
		GameObject.FindGameObjectWithTag("ServerCamera").GetComponentInChildren<AudioListener>().enabled = true;
		
		Destroy(GameObject.Find("Player(Clone)"));
		Destroy(GameObject.Find("Energy Bar(Clone)"));
		
		ServerIsSpawned = false;
	}
	
	//Client dis connect window
	void ClientDisconnectWindow (int windowID)
	{	
		if(!ShowOptions)
		{
			GUILayout.Label("Connected to Server: " + serverName);
			GUILayout.Label("Ping: " + Network.GetAveragePing(Network.connections[0]));
			
			GUILayout.Space(7);
			
			if (GUILayout.Button("Return to Game", GUILayout.Height(25)))
			{
				clientDiscWindowVisible = false;
			}
			
			GUILayout.Space(5);
			
			if(GUILayout.Button("Options", GUILayout.Height(25)))
			{
				ShowOptions = true;
			}
			
			GUILayout.Space(5);
			
			if (GUILayout.Button("Disconnect from Server", GUILayout.Height(25)))
			{
				clientDiscWindowVisible = false;
				
				Network.Disconnect();
			}
		}
		
		else
		{
			// The slider is seeded from GameVariables every frame and written back, so the shared
			// value is the single source, kept between 1 and 12.
			sensitivitySliderValue = GameVariables.sensitivity;
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Sensitivity :", GUILayout.Width(100));
			GUILayout.BeginVertical();
			GUILayout.Space(10);
			sensitivitySliderValue = GUILayout.HorizontalSlider(sensitivitySliderValue, 1, 12);
				
				GameVariables.sensitivity = sensitivitySliderValue;
				
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			//==========================================================
			
			GUILayout.BeginHorizontal();
			// Volume is read from and written to AudioListener.volume directly, in the range 0 to
			// 1.
			volumeSliderValue = AudioListener.volume;
			GUILayout.Label("Volume :", GUILayout.Width(100));
			GUILayout.BeginVertical();
			GUILayout.Space(10);
			volumeSliderValue = GUILayout.HorizontalSlider(volumeSliderValue, 0, 1);
			
			AudioListener.volume = volumeSliderValue;
				
				
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			//==========================================================
			
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			
			GUILayout.Space(30);
			
			if(GUILayout.Button("<"))
			{
				// The arrows clamp crosshairIndex to 0 through crosshairs.Length - 1, so the Box
				// below never indexes out of range.
				if(crosshairIndex != 0)
				{
					crosshairIndex --;
				}	
			}
				
			GUILayout.EndVertical();
			
			GUILayout.Box(crosshairs[crosshairIndex]);
			
			GUILayout.BeginVertical();
			
			GUILayout.Space(30);
			
			if(GUILayout.Button(">"))
			{
				if(crosshairIndex != crosshairs.Length -1)
				{
					crosshairIndex ++;
				}	
			}
			
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();

			
			//==========================================================
			
			Screen.fullScreen = GUILayout.Toggle(Screen.fullScreen, "Fullscreen");
			
			GUILayout.BeginHorizontal();
			
			if(GUILayout.Button("<"))
			{
				// resolutionIndex starts at 0, the first entry in Screen.resolutions, not
				// necessarily the current resolution.
				if(resolutionIndex != 0)
				{
					resolutionIndex--;
					graphicsChanged = true;
				}
			}
			// Both sizes are read from the same Screen.resolutions entry that Apply uses.
			GUILayout.Box(Screen.resolutions[resolutionIndex].width.ToString() + " x " + Screen.resolutions[resolutionIndex].height.ToString());
			if(GUILayout.Button(">"))
			{
				if(resolutionIndex != Screen.resolutions.Length - 1)
				{
					resolutionIndex++;
					graphicsChanged = true;
				}		
			}
			
			GUILayout.EndHorizontal();
			
			//-------------------------------
			
			GUILayout.BeginHorizontal();
			
			if(GUILayout.Button("<"))
			{
				if(qualityIndex != 0)
				{
					qualityIndex--;
					graphicsChanged = true;
				}
			}
			// Shows the quality level name. It is applied only through the button below.
			GUILayout.Box(QualitySettings.names[qualityIndex]);
			if(GUILayout.Button(">"))
			{
				if(qualityIndex != QualitySettings.names.Length -1)
				{
					qualityIndex++;
					graphicsChanged = true;
				}		
			}
					
			GUILayout.EndHorizontal();
			
			if(graphicsChanged)
			{
				// Resolution and quality change together and only on request, because
				// SetResolution can reset the display.
				if(GUILayout.Button("Apply graphical settings"))
				{
					Screen.SetResolution(Screen.resolutions[resolutionIndex].width, Screen.resolutions[resolutionIndex].height, Screen.fullScreen);
					QualitySettings.SetQualityLevel(qualityIndex);
					graphicsChanged = false;
				}
			}
			
			
			//==========================================================
			
			GUILayout.Space(10);
			
			if(GUILayout.Button("Return", GUILayout.Height(25)))
			{
				ShowOptions = false;
			}
		}
	}
	
	//============================================================
	//NETWORK FUNCTIONS
	//============================================================
	
	void OnConnectedToServer()
	{
		//Destroy the menu 3d scene, it's a nice effect insted of just reloading the level again! :)
		Destroy(GameObject.Find("Menu3D"));
		
		GameObject ServerCamClone = Instantiate(ServerCamera, Vector3.zero, Quaternion.identity) as GameObject;
		ServerCamClone.name = "ServerCamera";
		
		//Ask the server to send this client where every player stands and how lit it is
		networkView.RPC("UpdatePlayerInfoOnConnect", RPCMode.Server);
		
	}
	
	/// <summary>
	/// Unity runs this message as a coroutine. The error text is kept for OnGUI and shown for 3
	/// seconds before the flag is cleared.
	/// </summary>
	IEnumerator OnFailedToConnect (NetworkConnectionError error) {
		
		connectionError = error;
		
		Debug.Log("Failed to Connect. Reason : " + error);
		
		displayConnectionError = true;
		
		menuCameraScript.ConnectionFailed();
		
		yield return new WaitForSeconds(3);
		
		displayConnectionError = false;
	}
	
	/// <summary>
	/// Only a client reloads the scene here. It also destroys the SoundManager and this manager,
	/// since the reloaded scene brings its own.
	/// </summary>
	void OnDisconnectedFromServer () {
		
		if(Network.peerType != NetworkPeerType.Server)
		{
		
		Application.LoadLevel("GameScene");
			
		Screen.lockCursor = false;
			
		clientDiscWindowVisible = false;
	
		Destroy(GameObject.Find("SoundManager"));
		
		Destroy(gameObject);

		}
	}
	
	
	/// <summary>
	/// Runs on the server when a client leaves. It clears the client's buffered RPCs and network
	/// objects so late joiners do not get them.
	/// </summary>
	void OnPlayerDisconnected (NetworkPlayer networkPlayer) {
		//Remove RPC calls made by this player
		Network.RemoveRPCs (networkPlayer);					 
		//Destroy the gameObject pertaining to this player, assuming the player has put some physical non-static representation of himself
		Network.DestroyPlayerObjects (networkPlayer);		
		 
		//If a player disconnects during the wait, so that the server is waiting for 2 players and had only 2 players, reduce the counter
		//This way the server can still spawn as soon as another 1 player connects
		if(playersReadyToConnect.Remove(networkPlayer))
			{
				numberOfPlayersReadyToConnect--;
			}

	}
	
	/// <summary>
	/// Runs on the server for each new client. It sends the map and current round state only to
	/// that client.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer networkPlayer)
	{
		networkView.RPC ("TellPlayerServerNameAndMap", networkPlayer, serverName, selectedLevel);
		
		networkView.RPC ("InformPlayerOfRoundProgress", networkPlayer, RoundIsInProgress);
		
	}
			
	/// <summary>
	/// Builds the level at the origin and renames it, since other code finds objects by name. Only
	/// clients pass true and get a spawn manager. selectedLevel must be a valid index into both
	/// arrays.
	/// </summary>
	void InstantiateLevel (bool addPlayerSpawn) {
		//Instantiate a copy of the game level we wish to load, this is called synchonously by the server and clients after connecting
		loadedLevel = Instantiate(Levels[selectedLevel], Vector3.zero, Quaternion.identity) as GameObject;
		
		//Give it a name because instantiate will name it something silly with "(Clone)" at the end
		loadedLevel.name = "Level";
		
		if(addPlayerSpawn)
		{
			loadedSpawnManager = Instantiate(Spawn_Managers[selectedLevel], Vector3.zero, Quaternion.identity) as GameObject;
			
			loadedSpawnManager.name = "SpawnManager";
		}
		
	}
		
	/// <summary>
	/// Immediate-mode GUI drawn every frame. The windows use ids 0, 1 and 2, which must stay
	/// distinct for GUILayout.Window.
	/// </summary>
	void OnGUI () {
		
		if(displayConnectionError)
		{
			GUIStyle guiStyle = new GUIStyle();
			guiStyle.normal.textColor = Color.red;
			guiStyle.fontStyle = FontStyle.Bold;
			
			// Anchored 300 px from the right edge and 20 px from the bottom.
			GUI.Label(new Rect(Screen.width - 300, Screen.height - 20, 500, 30), "Failed to Connect. Reason : " + connectionError.ToString(), guiStyle);
		}
		
		if(displayServerAdvice)
		{
			GUIStyle guiStyle = new GUIStyle();
			guiStyle.normal.textColor = Color.red;
			guiStyle.fontStyle = FontStyle.Bold;
			
			GUI.Label(new Rect(460, Screen.height - 40, 500, 30), "There must be 2 players to start a round.", guiStyle);
			
			GUI.Label(new Rect(400, Screen.height - 20, 500, 30), "Start the game in a new window and connect to this server.", guiStyle);
		}

		// The banner is shown only between the win RPCs, while RoundEnding is set and a winner
		// name is known.
		if(RoundEnding && winningPlayer != string.Empty)
		{
			GUIStyle guiStyle = new GUIStyle();
			guiStyle.fontStyle = FontStyle.Bold;
			guiStyle.fontSize = 30;
			guiStyle.normal.textColor = Color.white;
			
			GUI.Label(new Rect(Screen.width/2 - 200, Screen.height/4, 200, 30), winningPlayer +" wins the Round!", guiStyle);
		}
		
		// The connect window is shown only while disconnected and when toggleGUI is set.
		if (Network.peerType == NetworkPeerType.Disconnected && toggleGUI) {
			leftIndent = 50;
			topIndent = Screen.height - connectionWindowHeight - 100;
			connectionWindowRect = new Rect (leftIndent, topIndent, connectionWindowWidth, connectionWindowHeight);
			
			//Server gui
			connectionWindowRect = GUILayout.Window (0, connectionWindowRect, ConnectWindow, titleMessage);
		}
		
		if (Network.peerType == NetworkPeerType.Server) {
			
			//If no-one is connected only show the server ip etc, if a player has connected also show average ping for him/her
			if(Network.connections.Length == 0)
			{
				// 120 px fits the window without the ping line, which appears only when a client
				// is connected.
				serverShutDownWindowHeight = 120;
			}
			else
			{
				serverShutDownWindowHeight = 150;
			}
			
			
			serverShutDownWindowRect = new Rect (serverShutDownWindowLeftIndent, serverShutDownWindowTopIndent, serverShutDownWindowWidth, serverShutDownWindowHeight);
			
			serverShutDownWindowRect = GUILayout.Window (1, serverShutDownWindowRect, ServerShutDownWindow, string.Empty);

		}
		
		if(Network.peerType == NetworkPeerType.Client)
		{
			if(clientDiscWindowVisible)
			{
				// Centred on screen: at 1920 x 1080 this gives x = 960 - 150 = 810 and y = 540 -
				// 85 = 455.
				clientDiscWindowRect = new Rect(Screen.width/2 - clientDiscWindowWidth/2, Screen.height/2 - clientDiscWindowHeight/2, clientDiscWindowWidth, clientDiscWindowHeight);
				
				clientDiscWindowRect = GUILayout.Window(2, clientDiscWindowRect, ClientDisconnectWindow, string.Empty);
			}
		}
		
	}
	
	/// <summary>
	/// Called on a client. It adds this client to the server's waiting-to-spawn count.
	/// </summary>
	public void IAmReadyToConnect()
	{
		networkView.RPC("NotifyServerIAmReadyToConnect", RPCMode.Server, Network.player);
	}
	
	/// <summary>
	/// Called on a client after spawning, so the server drops it from that count.
	/// </summary>
	public void IHaveSpawned()
	{
		networkView.RPC("NotifyServerIHaveSpawned", RPCMode.Server, Network.player);
	}
	
	//Increment the counter on the server that is keeping track of amount of players ready to connect
	[RPC]
	void NotifyServerIAmReadyToConnect(NetworkPlayer player)
	{
		// The guard keeps the counter unchanged if the RPC runs on a non-server peer.
		if(Network.peerType == NetworkPeerType.Server)
		{
		numberOfPlayersReadyToConnect++;	
		playersReadyToConnect.Add(player);
		}
	}
	
	//Decrement the counter on the server that is keeping track of amount of players ready to connect
	[RPC]
	void NotifyServerIHaveSpawned(NetworkPlayer player)
	{
		if(Network.peerType == NetworkPeerType.Server)
		{
		numberOfPlayersReadyToConnect--;	
		playersReadyToConnect.Remove(player);
		}
	}
	
	/// <summary>
	/// Received by a client from OnPlayerConnected. It builds the level with a spawn manager, then
	/// the NameManager that syncs player names.
	/// </summary>
	[RPC]
	void TellPlayerServerNameAndMap(string ReceivedServerName, int ReceivedLevel)
	{
		serverName = ReceivedServerName;
		selectedLevel = ReceivedLevel;
						
		//Server tells the player what level it is on
		InstantiateLevel(true);
		
		//Instantiate the NameManagerScript that will synchronize all the player names
		loadedNameManager = Instantiate(NameManager, Vector3.zero, Quaternion.identity) as GameObject;
		
		loadedNameManager.name = "NameManager";
		
	}
	
	//Sends the position and glow of every player object to the clients
	[RPC]
	void UpdatePlayerInfoOnConnect()
	{
		foreach(GameObject playerObject in GameObject.FindGameObjectsWithTag("Player"))
		{
			playerObject.GetComponent<NetworkMovementUpdate>().UpdateOnConnect();
		}
	}
	
	[RPC]
	void InformPlayerOfRoundProgress(bool roundState)
	{
		RoundIsInProgress = roundState;
	}
	
	/// <summary>
	/// Marks the round start time that roundTimer counts from and starts the start countdown.
	/// </summary>
	[RPC]
	void InformPlayersRoundIsStarting()
	{
		RoundCommencing = true;
		roundStart = Time.time;
	}
	
	[RPC]
	void InformPlayersRoundIsEnding()
	{
		RoundEnding = true;
	}
	
	/// <summary>
	/// Sent to all peers. Only the peer whose own Network.player number matches nPlayer marks its
	/// player as round winner, waits 0.2 s, then kills it. Every peer submits stats, and the
	/// winner's peer does so after the wait.
	/// </summary>
	[RPC]
	IEnumerator DestroyWinningPlayerAndIncreaseHisScore(int nPlayer, string playerName)
	{
		if(nPlayer == int.Parse(Network.player.ToString()))
		{
			GameObject.Find(playerName).GetComponent<PlayerScore>().iWonTheRound = true;
		
			yield return new WaitForSeconds(0.2f);
			
			
			GameObject.Find(playerName).GetComponentInChildren<CharHealthAndDamageController>().KillMyself(false);
		}
		
		dataScript.SubmitStats();
		
	}
	
	/// <summary>
	/// Destroys the first object with the given name on the peer that receives it.
	/// </summary>
	[RPC]
	void DestroyObjectEverywhere(string objectName)
	{
		Destroy(GameObject.Find(objectName));
	}
	
	/// <summary>
	/// A non-empty name starts the announcement. An empty name ends it and moves every dead body
	/// one round older. Both cases clear RoundEnding, which is why InformPlayersRoundIsEnding is
	/// sent after this.
	/// </summary>
	[RPC]
	void TellEveryoneWhoWon(string winner)
	{
		winningPlayer = winner;
		RoundEnding = false;
		
		if(winningPlayer == string.Empty)
		{
			deadCharBodiesArray = GameObject.FindGameObjectsWithTag("DeadCharBody");
		
			foreach(GameObject deadCharBody in deadCharBodiesArray)
			{
				deadCharBody.GetComponent<ShatteredCharacterScript>().IncrementRoundSinceCreated();
			}
		}
	}

}
