/*
 * Shows the join window to clients waiting to enter play and spawns their player when allowed.
 * Pressing Join Game tells MultiplayerManagerScript the client is ready and sets wantsToConnect;
 * Update then spawns once a round is running and past its countdown. SpawnPlayer switches off the
 * server camera, places the player at a spawn point, marks the player alive in PlayerDatabase and
 * notifies the manager half a second later. While the window is up, the server camera and its
 * audio listener are switched on so the waiting client has a view and sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;

public class SpawnScript : MonoBehaviour {
	
	public bool justConnectedToServer;
	public Transform player;
	public string playerName;

	private int joinGameWindowWidth = 330;
	private int joinGameWindowHeight = 130;
	private int buttonHeight = 40;
	private int playerGroup;
	private GameObject[] playerSpawnPoints;
	private GameObject playerSpawnPoint;
	private Rect joinGameRect;
	private int joinGameLeftIndent;
	private int joinGameTopIndent;
	private GUIStyle myStyle = new GUIStyle();
	private string roundStatus;
	/// <summary>
	/// Starts true and is cleared by SpawnPlayer; together with playingDeathAnimation it decides
	/// whether OnGUI offers the join window.
	/// </summary>
	public bool iAmDestroyed = true;
	public bool playingDeathAnimation;
	
	private bool wantsToConnect;
	private int CountdownTextureSize = 128;
	public Texture[] countdownTextures;
	private Texture CountdownTexture;
	private MultiplayerManagerScript gameManagerScript;
	private PlayerDatabase playerDatabaseScript;
	private MapAndHelpOverlay mAndHOverlayScript;
	private ScoreTable scoreTableScript;

	void Start()
	{
		myStyle.fontStyle = FontStyle.Bold;
		myStyle.fontSize = 50;
		myStyle.normal.textColor = Color.white;

		
		iAmDestroyed = true;
		justConnectedToServer = true;
		gameManagerScript = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManagerScript>();
		playerDatabaseScript = GameObject.Find("MultiplayerManager").GetComponent<PlayerDatabase>();
		mAndHOverlayScript = GameObject.Find("MultiplayerManager").GetComponent<MapAndHelpOverlay>();
		scoreTableScript = GameObject.Find("MultiplayerManager").GetComponent<ScoreTable>();
	}
	
	void Update()
	{
		if(wantsToConnect &&
		   gameManagerScript.RoundIsInProgress &&
		   !gameManagerScript.RoundCommencing)
		{
			wantsToConnect = false;
			SpawnPlayer();
		}
	}
	void JoinGameWindow(int windowID)
	{
		// Join Game is greyed out during a running round and after it has been pressed once;
		// GUI.enabled is reset below so Disconnect stays usable.
		if((gameManagerScript.RoundIsInProgress &&
		    !gameManagerScript.RoundCommencing) || wantsToConnect)
		{
			GUI.enabled = false;
		}
		
		if(GUILayout.Button("Join Game", GUILayout.Height(buttonHeight)))
		{
			justConnectedToServer = false;
			wantsToConnect = true;
			gameManagerScript.IAmReadyToConnect();
		}
		GUI.enabled = true;
		
		GUILayout.Space(7);
		if(GUILayout.Button("Disconnect from Server", GUILayout.Height(buttonHeight)))
		{
			Network.Disconnect();
		}
	}

	void OnGUI()
	{
		// The server never gets this window; only clients that just connected, or are destroyed
		// and not in a death animation, do.
		if(justConnectedToServer == true || (iAmDestroyed == true && playingDeathAnimation == false))
		{
			if(Network.peerType!=NetworkPeerType.Server)
			{
				if(Network.peerType!=NetworkPeerType.Disconnected)
				{
					Camera camera = GameObject.FindGameObjectWithTag("ServerCamera").GetComponentInChildren<Camera>();
					camera.enabled = true;

					AudioListener listener = GameObject.FindGameObjectWithTag("ServerCamera").GetComponentInChildren<AudioListener>();
					listener.enabled = true;
				}
				
				// Centred while waiting for a round with no map, help or score overlay open;
				// otherwise pushed to the bottom, e.g. on a 1080-high screen at 1080 - 130 - 35 =
				// 915.
				if((!gameManagerScript.RoundIsInProgress ||
				    gameManagerScript.RoundCommencing) &&
				   (!mAndHOverlayScript.showMap &&
				    !mAndHOverlayScript.showHelp &&
				    !scoreTableScript.showScoretable))
				{
					joinGameTopIndent = Screen.height/2-joinGameWindowHeight/2;
				}
				else
				{
					joinGameTopIndent = Screen.height - joinGameWindowHeight - 35;
				}
				joinGameLeftIndent = Screen.width/2-joinGameWindowWidth/2;
			
				if(gameManagerScript.RoundIsInProgress)
				{
					if(gameManagerScript.RoundCommencing)
					{
						roundStatus = "Round Starting";
					}
					else
					{
						roundStatus = "Round in Progress";
					}
				}
				else
				{
					roundStatus = "Round has not Started";
				}

				joinGameRect = new Rect(joinGameLeftIndent,joinGameTopIndent,joinGameWindowWidth,joinGameWindowHeight);
				
				
				if(gameManagerScript.RoundCommencing)
				{
					// The cast truncates, so a countdown of 2.7 picks countdownTextures[2].
					int index = (int) gameManagerScript.RoundStartCountDown;
					CountdownTexture = countdownTextures[index];
					GUI.DrawTexture(new Rect(Screen.width/2-CountdownTextureSize/2,Screen.height/4,CountdownTextureSize,CountdownTextureSize),CountdownTexture);
				}
				
				// 4 is the window ID GUILayout.Window uses to tell windows apart; the returned
				// rect is kept for the next frame.
				joinGameRect = GUILayout.Window(4, joinGameRect, JoinGameWindow, roundStatus);				

			}
		}
	}

	

	public void SpawnPlayer()
	{
		
		
		Camera camera = GameObject.FindGameObjectWithTag("ServerCamera").GetComponentInChildren<Camera>();
		camera.enabled = false;

		AudioListener listener = GameObject.FindGameObjectWithTag("ServerCamera").GetComponentInChildren<AudioListener>();
		listener.enabled = false;
		
		iAmDestroyed = false;
		playerSpawnPoints = GameObject.FindGameObjectsWithTag("PlayerSpawnPoint");
		if(Network.peerType==NetworkPeerType.Server)
		{
			// The server takes the first object found with the PlayerSpawnPoint tag and
			// instantiates only locally.
			playerSpawnPoint = playerSpawnPoints[0];
			Instantiate(player, playerSpawnPoint.transform.position, playerSpawnPoint.transform.rotation);
		}
		else
		{
			// A client's spawn point is named after its row index in PlayerList, matched by
			// playerName, e.g. row 2 picks PlayerSpawn_2.
			for(int i = 0; i < playerDatabaseScript.PlayerList.Count; i ++)
			{
				if(playerName == playerDatabaseScript.PlayerList[i].playerName)
				{
					foreach (GameObject sp in playerSpawnPoints)
					{
						string sName ="PlayerSpawn_"+ i;
						if(sp.name == sName)
						{
							playerSpawnPoint = sp;
						}
					}
				}
			}
			Network.Instantiate(player,playerSpawnPoint.transform.position,playerSpawnPoint.transform.rotation,playerGroup);
			// Raising the flag makes PlayerDatabase.Update broadcast the alive state on its next
			// frame.
			playerDatabaseScript.playerDiedOrSpawned = true;
			playerDatabaseScript.playerIsDead = false;
			StartCoroutine(NotifyServerIHaveSpawned());
		}
	}
	
	IEnumerator NotifyServerIHaveSpawned ()
	{
		yield return new WaitForSeconds(0.5f);
		gameManagerScript.IHaveSpawned();
	}	
}
