/*
 * Draws centred map and help textures while their keys are held. Update runs whenever connected:
 * it sets showMap or showHelp while a button is held and the ChatWindow on this object reports no
 * typing, and clears the flag on release. On connection, a coroutine waits 0.2 seconds and then
 * looks up SpawnScript. OnGUI always draws for a server, but for a client only after that lookup
 * and while its SpawnScript reports it destroyed, adding two hint lines.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// This scripts controls the global map view as well as the global help view.
/// the global map view can be activated via the "M" key, the global help view via the "H" key.
/// However, which direction down is actually depends on the server's camera script.
/// The server's camera automatically rotates around via clock which influences the position of the global map picture
/// which gets displayed, but not the picture itself. 
/// </summary>
public class MapAndHelpOverlay : MonoBehaviour
{
	public bool showMap; //flag which determines if the global map view should be displayed.
	public bool showHelp; //flag which determines if the global help view should be displayed.
	
	public Texture mapTexture; //gets activated to the map texture in the Inspector.
	public Texture helpTexture; //gets activated to the help texture in the Inspector.
	
	/// <summary>
	/// Both textures are drawn as 512 by 512 squares whatever their real size.
	/// </summary>
	private int mapSize = 512; //size of the Map texture
	private int helpSize = 512; //size of the Help texture

	private SpawnScript spawnScript;
	
	private GUIStyle myStyle = new GUIStyle ();

	private ChatWindow chatScript;
	
	void Start ()
	{
		//Set up the defaults for GUIStyle
		myStyle.fontStyle = FontStyle.Bold;
		myStyle.normal.textColor = Color.white;
		// Update calls PlayerIsTyping on this every frame while connected, so a ChatWindow must
		// sit on the same object.
		chatScript = gameObject.GetComponent<ChatWindow>();
	}

	///
	/// Update this instance. Checks for key input.
	/// If the player have entered a server...
	void Update(){
		if (Network.peerType != NetworkPeerType.Disconnected) {
			// ...and the key have been pressed...
			if (Input.GetButton ("Show Map") && !chatScript.PlayerIsTyping()) {
				//...set display-flag to true
				showMap = true;
			}
			// if ppl stop pressing the button...
			if (Input.GetButtonUp("Show Map")){
				//reset the showmap flag
				showMap = false;
			}
			//same procedure as two lines above, but with Help key
			if (Input.GetButton ("Show Help") && !chatScript.PlayerIsTyping()) {
				// Typing only blocks turning a view on; a view already showing stays up until the
				// button is released.
				showHelp = true;
			}
			
			if (Input.GetButtonUp("Show Help")){
				showHelp = false;
			}
		}	
	}

	//after a short delay, looks up the SpawnScript of the SpawnManager.
	IEnumerator OnConnectedToServer(){
		// Unity sends OnConnectedToServer on a client. Until this lookup finishes, spawnScript is
		// null and the client branch of OnGUI draws nothing.
		yield return StartCoroutine(Delay());
		spawnScript = GameObject.Find ("SpawnManager").GetComponent<SpawnScript> ();
	}

	// small delay so that the above method does not mess with it.
	IEnumerator Delay(){
		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	///The actual display loop.
	///Build before all other elements, so it gets displayed in the background behind all other elements!
	/// </summary>
	void OnGUI ()
	{
		//Only a server is able to view the global Map and Help.
		if (Network.isServer) {

			//Normally the server can view the compelte game from an overhead angle.
			//If so, it may trigger the Map and Help flags.

			//If the map-flag got triggered, it draws the map texture.
			//The embedded image is always in the centre of the screen.
			if (showMap) {
					//read the Texture stored as mapTexture and embed it in the basic class image
					GUI.DrawTexture(new Rect( Screen.width/2-(mapSize/2),Screen.height/2-(mapSize/2),mapSize,mapSize),mapTexture);
			}
			//same will happen if the showHelp flag gets triggered. But with helpTexture.
			if(showHelp){
					// Integer arithmetic centres the square: on a 1920 by 1080 screen it starts at
					// 704, 284.
					GUI.DrawTexture(new Rect( Screen.width/2-(helpSize/2),Screen.height/2-(helpSize/2),helpSize,helpSize),helpTexture);
			}
		}else if(Network.isClient && spawnScript != null && spawnScript.iAmDestroyed){
		
			// Resets the colour because the red label below changes the shared style on every
			// call.
			myStyle.normal.textColor = Color.white;
			GUI.Label (new Rect (Screen.width/2, Screen.height-30, 100, 30), "Press [TAB] to view Scores & Stats, Press [M] to view Map, Press [H] for Help", myStyle);


			myStyle.normal.textColor = Color.red;
			GUI.Label (new Rect (Screen.width/2+90, Screen.height-50, 100, 30), "At least 2 players are needed to start the round!", myStyle);
			
			if (showMap){
				//read the Texture stored as mapTexture and embed it in the basic class image
				GUI.DrawTexture(new Rect( Screen.width/2-(mapSize/2),Screen.height/2-(mapSize/2),mapSize,mapSize),mapTexture);
			}
			//same will happen if the showHelp flag gets triggered. But with helpTexture.
			if(showHelp){
				GUI.DrawTexture(new Rect( Screen.width/2-(helpSize/2),Screen.height/2-(helpSize/2),helpSize,helpSize),helpTexture);
			}
		}
	}
}
