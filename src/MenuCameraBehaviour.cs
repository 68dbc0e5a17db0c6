/*
 * Drives the 3D main menu: on start it darkens every logo and button material and both lights,
 * then fades the glow logo, the second logo with the overall buttons, and the camera light back in
 * through chained coroutines. Update launches CheckClick every frame; a left click is raycast from
 * this camera and the hit collider's name picks a menu action, which fades buttons and lights with
 * the coroutines below and moves the camera between stored poses. Text fields being edited are
 * tracked in a static string, and the Launch buttons pass values read from InputVariablesManager
 * to MultiplayerManagerScript once the fades finish.
 */
using UnityEngine;
using System.Collections;

public class MenuCameraBehaviour : MonoBehaviour
{
	
	/// <summary>
	/// Camera poses the click handler jumps to: index 0 for the overall menu, 1 for the play menu,
	/// 3 for create a server and 4 for connect to a server.
	/// </summary>
	public Transform[] cameraPositions;
	
	/// <summary>
	/// Raycast result kept in a field, so every running CheckClick coroutine shares it and a later
	/// click overwrites it.
	/// </summary>
	RaycastHit hit;

	
	// Each button has a mesh with a shader, which has a variable for it's illumination
	public GameObject GlowLogo;
	public GameObject IcanLogo;
	/// <summary>
	/// Shared by GlowLightUp and GlowLightDown, so the fade-out starts from the level the fade-in
	/// reached.
	/// </summary>
	float GlowLogoIllumination;

	public Light mainCameraLight;
	
	// used to store input from the user
	static string _editedString;
	/// <summary>
	/// Holds the collider name of the text field being typed into, or empty when none; Update
	/// clears it on Return and several menu clicks clear it too.
	/// </summary>
	public static string editedString{
		get{return _editedString;}
	}
	
	
	
	// *** All of the game objects are currently flat quads textured with button textures
	public GameObject menu_Connect;
	public GameObject menu_Create;
	public GameObject menu_Options;
	public GameObject menu_Overall;
	public GameObject menu_Play;
	
	public Light mapLight;
	
	// whether the options message is shown
	bool displayOptionsMessage;
	
	// some globals to easily manage the flow of menu navigation
	bool skipAnimations = true;
	/// <summary>
	/// Length in seconds of each button fade; at a rate of 0.5 per second, LightUpButtons goes from
	/// 0 to about 1 and LightDownButtons from 1 to about 0.
	/// </summary>
	float fadeTime = 2.0f;
	/// <summary>
	/// Used only when skipAnimations is false: the wait before the camera crossfade starts, then
	/// the wait for the clip to play before lights return.
	/// </summary>
	float timeBeforeAnim = 1.3f;
	float animTime = 1.8f;

	MultiplayerManagerScript multiManager;
	InputVariablesManager variableManager;
	
	IEnumerator Start ()
	{
		// Cleared at start because a static field keeps its value across scene loads.
		_editedString = string.Empty;

		// Found by object name, so objects called MultiplayerManager and InputVariablesManager
		// must be in the scene for the Launch buttons to work.
		multiManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManagerScript>();
		variableManager = GameObject.Find("InputVariablesManager").GetComponent<InputVariablesManager>();
		
		// Before everything else, fade in:
		mainCameraLight.intensity = 0.0f;
		// Everything starts dark here so the coroutines below fade each part in from zero.
		mapLight.intensity = 0;

		GlowLogo.GetComponent<MeshRenderer>().material.SetFloat("_Illum", 0.0f);

		MeshRenderer[] buttonMeshes = menu_Connect.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer buttonMesh in buttonMeshes){
			buttonMesh.material.SetFloat("_Illum", 0.0f);
		}
		buttonMeshes = menu_Create.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer buttonMesh in buttonMeshes){
			buttonMesh.material.SetFloat("_Illum", 0.0f);
		}
		buttonMeshes = menu_Options.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer buttonMesh in buttonMeshes){
			buttonMesh.material.SetFloat("_Illum", 0.0f);
		}
		buttonMeshes = menu_Overall.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer buttonMesh in buttonMeshes){
			buttonMesh.material.SetFloat("_Illum", 0.0f);
		}
		buttonMeshes = menu_Play.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer buttonMesh in buttonMeshes){
			buttonMesh.material.SetFloat("_Illum", 0.0f);
		}
		
		MeshRenderer[] IcanLogoMeshes = IcanLogo.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer icanMesh in IcanLogoMeshes){
			icanMesh.material.SetFloat("_Illum", 0.0f);
		}
		
		
		
		// Light up Glow for a few seconds, and then fade in the Icanspace-buttons/logo together with camera
		yield return StartCoroutine(GlowLightUp());
		// Light up Icanspace-buttons/logo
		StartCoroutine(IcanLightUp());
		
		// light up camera
		yield return StartCoroutine(CameraLightUp());
		// Runs a second camera fade after the first ends; the first adds about 0.4 in one second,
		// and the second stops at the 0.6 clamp after about half a second of rising.
		StartCoroutine(CameraLightUp());
		
		
	}
	
	/// <summary>
	/// Raises the glow logo's _Illum by half of deltaTime each frame for two seconds, so it climbs
	/// from 0 to about 1.0; Start waits for this before the other fades begin.
	/// </summary>
	IEnumerator GlowLightUp(){
		float GlowLightTimer = Time.time;
		
		MeshRenderer GlowLogoSkin = GlowLogo.GetComponent<MeshRenderer>();
		
		while(Time.time < GlowLightTimer + 2.0f){
			GlowLogoIllumination += 1f * (Time.deltaTime / 2);
			
			GlowLogoSkin.material.SetFloat("_Illum", GlowLogoIllumination);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Lowers the shared illumination by about 1.0 over two seconds, ending near 0 when it started
	/// from a full fade-in.
	/// </summary>
	IEnumerator GlowLightDown(){
		float GlowLightTimer = Time.time;
		
		MeshRenderer GlowLogoSkin = GlowLogo.GetComponent<MeshRenderer>();
		
		while(Time.time < GlowLightTimer + 2.0f){
			GlowLogoIllumination -= 1f * (Time.deltaTime / 2);
			
			GlowLogoSkin.material.SetFloat("_Illum", GlowLogoIllumination);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Fades the second logo and the overall menu buttons together from 0 to about 1 over one
	/// second; the button renderers are fetched again every frame.
	/// </summary>
	IEnumerator IcanLightUp(){
		float icanLightTimer = Time.time;
		
		MeshRenderer[] IcanLogoMeshes = IcanLogo.GetComponentsInChildren<MeshRenderer>();
		
		float icanIllum = 0.0f;
		while(Time.time < icanLightTimer + 1.0f){
			icanIllum += 1f * Time.deltaTime;
			
			foreach(MeshRenderer icanMesh in IcanLogoMeshes){
				icanMesh.material.SetFloat("_Illum", icanIllum);
			}
			
			MeshRenderer[] buttonMeshes = menu_Overall.GetComponentsInChildren<MeshRenderer>();
			
			foreach(MeshRenderer buttonMesh in buttonMeshes){
				buttonMesh.material.SetFloat("_Illum", icanIllum);
			}
			yield return null;
		}
	}
	
	IEnumerator MapLightUp(){
		// slowly illuminate the map light
		float mapLightTimer = Time.time;
		
		// Adds 0.3 per second for two seconds, so the map light gains about 0.6.
		while(Time.time < mapLightTimer + 2.0f){
			mapLight.intensity += 0.6f * (Time.deltaTime / 2.0f);
			
			yield return null;
		}
		
	}
	
	IEnumerator MapLightDown(){
		// slowly dim the map light
		float mapLightTimer = Time.time;
		
		while(Time.time < mapLightTimer + 2.0f){
			// Removes 0.35 per second for two seconds, about 0.7 in all, a little more than
			// MapLightUp adds.
			mapLight.intensity -= 0.7f * (Time.deltaTime / 2.0f);
			
			yield return null;
		}
		
	}
	
	IEnumerator CameraLightUp(){
		// quickly illuminate the main camera
		float cameraLightTimer = Time.time;
		
		while(Time.time < cameraLightTimer + 1.0f){
			mainCameraLight.intensity += 0.4f * Time.deltaTime;

			// The clamp keeps overlapping or repeated fade-ins from pushing the light past 0.6.
			if(mainCameraLight.intensity > 0.6f)
			{
				mainCameraLight.intensity = 0.6f;
			}
			yield return null;
		}
		
	}

	/// <summary>
	/// Lowers the camera light by about increments over two seconds; with 0.4 from the 0.6 maximum
	/// it ends near 0.2, while 1.0 removes a full unit.
	/// </summary>
	IEnumerator CameraLightDown(float increments){
		// dim the main camera light
		float cameraLightTimer = Time.time;
		
		while(Time.time < cameraLightTimer + 2.0f){
			mainCameraLight.intensity -= increments * (Time.deltaTime / 2.0f);
			
			yield return null;
		}
		
	}
	
	
	// This function is executed when a button is pressed, so that the corresponding function
	// can be called
	IEnumerator LightDownButtons(string buttonClicked, GameObject menu){
		
		
		float LightDownTimer = Time.time;
		// light down the other buttons
		float newIllumination = 1.0f;


		// Renderers are fetched once, so the fade loop and the final switch-off act on the same
		// set.
		MeshRenderer[] buttonMeshes = menu.GetComponentsInChildren<MeshRenderer>();
		while(Time.time < LightDownTimer + fadeTime){
			newIllumination -= 1f * (Time.deltaTime / 2);
			foreach(MeshRenderer buttonMesh in buttonMeshes){
				// Every button except the clicked one fades with the level; the clicked one keeps
				// its glow until the loop ends and is then switched off at once.
				if(buttonMesh.transform.name != buttonClicked){
					buttonMesh.material.SetFloat("_Illum", newIllumination);
				}
			}
				yield return null;
			}
		
		// then turn off the clicked button
		
		foreach(MeshRenderer buttonMesh in buttonMeshes){
			if(buttonMesh.transform.name == buttonClicked){
				buttonMesh.material.SetFloat("_Illum", 0.0f);
			}
		}
		
		
	}
	
	/// <summary>
	/// Fades all renderers under menu from 0 to about 1 over fadeTime, re-reading the children each
	/// frame.
	/// </summary>
	IEnumerator LightUpButtons(GameObject menu){
		float LightDownTimer = Time.time;

		float newIllumination = 0;
		while(Time.time < LightDownTimer + fadeTime){
			newIllumination += 1f * (Time.deltaTime / 2);

			MeshRenderer[] buttonMeshes = menu.GetComponentsInChildren<MeshRenderer>();
			
			foreach(MeshRenderer buttonMesh in buttonMeshes){
				buttonMesh.material.SetFloat("_Illum", newIllumination);
			}
			yield return null;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A new CheckClick coroutine starts every frame; it returns at once unless the left button
		// went down that frame, so one survives per click and several can overlap while they wait.
		StartCoroutine(CheckClick());

		// Releasing Return ends text entry by clearing the edited field name.
		if(Input.GetKeyUp(KeyCode.Return))
		{
			_editedString = string.Empty;
		}

	}
	
	// This handles moving through menus on the launchpad
	// when an option is selected to destinate the player, the scene fades
	// and a new scene is loaded
	IEnumerator FadeOutMenuAndLoadPresentation(){
		// start fading down
		GameObject.Find("SkipToProtoypeSlide").GetComponent<SkipToProtoypeScript>().skipToPrototype = true;

		// The camera dims and every button fades together; an empty name leaves no named button
		// out of the fade. The two waits let the buttons and then the glow logo finish their
		// two-second fades before the Presentation scene loads.
		StartCoroutine(CameraLightDown(1.0f));
		
		StartCoroutine(LightDownButtons(string.Empty, menu_Overall));
		
		yield return new WaitForSeconds(2.0f);
		
		StartCoroutine(GlowLightDown());
		
		yield return new WaitForSeconds(2.0f);

		//ready to go!
		Application.LoadLevel("Presentation");
				
	}
	
	/// <summary>
	/// Draws the red notice while DisplayOptionsMessage keeps the flag set, as a 500-pixel label
	/// starting 230 pixels left of centre and 20 pixels from the bottom.
	/// </summary>
	void OnGUI(){
		if(displayOptionsMessage){
			GUIStyle statStyle = new GUIStyle();
			statStyle.normal.textColor = Color.red;
			statStyle.fontStyle = FontStyle.Bold;
			GUI.Label(new Rect((Screen.width / 2) - 230 , (Screen.height - 20), 500, 30), "Sorry! Main Menu options aren't implemented yet, check them out in game!", statStyle);			
		}
	}
	
	IEnumerator DisplayOptionsMessage(){

		// The notice stays for four seconds; the Options click waits on this, so that CheckClick
		// instance ends only after the notice hides.
		displayOptionsMessage = true;

		yield return new WaitForSeconds(4.0f);

		displayOptionsMessage = false;
	}
	
	IEnumerator CheckClick(){
		if(Input.GetMouseButtonDown(0)){
			// The ray goes from this camera through the mouse position, and the hit collider's
			// name picks the action below.
			if (Physics.Raycast (camera.ScreenPointToRay (Input.mousePosition), out hit)) {

				switch(hit.collider.name){
				// "Play" was selected
				case "Play":
					// With skipAnimations the camera cuts straight to its pose while its light
					// restarts from zero; otherwise it dims, waits, crossfades an animation clip
					// and then fades the new menu in.
					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Play));
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Overall));
						
						transform.position = cameraPositions[1].position;
						transform.rotation = cameraPositions[1].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Overall));
						
						yield return new WaitForSeconds(timeBeforeAnim);
						animation.CrossFade("Overall_to_Play");
						yield return new WaitForSeconds(animTime);
						
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Play));
					}
					break;
				// "Options" was selected
				case "Options":
					yield return StartCoroutine(DisplayOptionsMessage());
					break;
				// "Quit" was selected
				case "Quit":
					StartCoroutine(CameraLightDown(0.4f));
					// Quit waits for the whole button fade, then the extra second, before
					// Application.Quit.
					yield return StartCoroutine(LightDownButtons(hit.collider.name , menu_Overall));
					yield return new WaitForSeconds(1.0f); //extra second because the buttons look odd fading to quit after fading into a new level
					
					Application.Quit();
					
					break;
					
					// In the play menu, users can choose to create or connect to a server
				case "Create a server":

					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Create));
						// The map light is raised only on the create screen; Back_Create and
						// Launch_Create each fade it back down.
						StartCoroutine(MapLightUp());
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Play));
						transform.position = cameraPositions[3].position;
						transform.rotation = cameraPositions[3].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Play));
						
						yield return new WaitForSeconds(timeBeforeAnim);
						animation.CrossFade("Play_to_CreateAServer");
						yield return new WaitForSeconds(animTime);
						StartCoroutine(CameraLightUp());
						StartCoroutine(MapLightUp());
						StartCoroutine(LightUpButtons(menu_Create));
					}
					
					break;
				case "Connect to a server":
					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						
						StartCoroutine(LightUpButtons(menu_Connect));
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Play));
						transform.position = cameraPositions[4].position;
						transform.rotation = cameraPositions[4].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Play));
						yield return new WaitForSeconds(timeBeforeAnim);
						
						animation.CrossFade("Play_to_ConnectToAServer");
						yield return new WaitForSeconds(animTime);
						
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Connect));
					}
					break;
					
				case "Back_Play":
					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Overall));
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Play));
						transform.position = cameraPositions[0].position;
						transform.rotation = cameraPositions[0].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Play));
						yield return new WaitForSeconds(timeBeforeAnim);
						
						animation.CrossFade("Play_to_Overall");
						yield return new WaitForSeconds(animTime);
						
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Overall));
					}
					break;

				case "Volume":
					Debug.Log("Change Volume");
					break;
				case "Mouse Sensitivity":
					Debug.Log("Change Mouse Sensitivity");
					break;
				case "Contrast":
					Debug.Log("Change Contrast");
					break;
				case "Field of view":
					Debug.Log("Change Field of View");
					break;
				case "Back_Options":
					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Overall));
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Options));
						transform.position = cameraPositions[0].position;
						transform.rotation = cameraPositions[0].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Options));
						yield return new WaitForSeconds(timeBeforeAnim);
						
						animation.CrossFade("Options_to_Overall");
						yield return new WaitForSeconds(animTime);
						
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Overall));
					}
					break;
					
				case "Server Name":
					Debug.Log("Change Server Name");
					
					// Clicking a text field stores its collider name as the field being edited,
					// which the static editedString exposes.
					_editedString = hit.collider.name;
					break;
				case "Map":
					Debug.Log("Change Map");

					_editedString = string.Empty;
					break;
				case "Launch_Create":

					_editedString = string.Empty;

					StartCoroutine(CameraLightDown(0.4f));
					StartCoroutine(MapLightDown());
					
					// Waits for the create menu to fade, then one more second, before CreateServer
					// gets the server name and the map index as a float.
					yield return StartCoroutine(LightDownButtons(hit.collider.name , menu_Create));

					yield return new WaitForSeconds(1.0f); //extra second because the buttons look odd fading to quit after fading into a new level
					
					multiManager.CreateServer(variableManager.getServerName(), variableManager.getMapIndex());

					break;
				case "Back_Create":

					_editedString = string.Empty;

					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Play));
						StartCoroutine(MapLightDown());
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Create));
						transform.position = cameraPositions[1].position;
						transform.rotation = cameraPositions[1].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(MapLightDown());
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Create));
						yield return new WaitForSeconds(timeBeforeAnim);
						
						animation.CrossFade("CreateAServer_to_Play");
						yield return new WaitForSeconds(animTime);
						
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Play));
					}
					break;
				case "Your Name":
					Debug.Log("Change Player Name");
					_editedString = hit.collider.name;
					break;
				case "Server IP":
					Debug.Log("Server IP");
					_editedString = hit.collider.name;
					break;
				case "local":
					Debug.Log("local");
					_editedString = hit.collider.name;
					// Writes the loopback address into the Server IP field, the same value
					// InputVariablesManager uses when none is saved.
					GameObject.Find("Server IP").GetComponentInChildren<VolumetricText>().OverrideActiveString("127.0.0.1");
					break;
				case "Launch_Connect":
					
					_editedString = string.Empty;

					StartCoroutine(CameraLightDown(0.4f));
					
					yield return StartCoroutine(LightDownButtons(hit.collider.name, menu_Connect));

					yield return new WaitForSeconds(1.0f); //extra second because the buttons look odd fading to quit after fading into a new level
					
					// The player name and IP are read from the option widgets only after the fade
					// finishes, so late edits are included.
					multiManager.ConnectToAServer(variableManager.getPlayerName(), variableManager.getIpToConnect());
					break;
					
				case "Back_Connect":

					_editedString = string.Empty;

					if(skipAnimations){
						mainCameraLight.intensity = 0.0f;
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Play));
						StartCoroutine(LightDownButtons(hit.collider.name, menu_Connect));
						transform.position = cameraPositions[1].position;
						transform.rotation = cameraPositions[1].rotation;
					}
					else{
						StartCoroutine(CameraLightDown(0.4f));
						StartCoroutine(LightDownButtons(hit.collider.name , menu_Connect));
						yield return new WaitForSeconds(timeBeforeAnim);
						
						animation.CrossFade("ConnectToAServer_to_Play");
						yield return new WaitForSeconds(animTime);
						
						StartCoroutine(CameraLightUp());
						StartCoroutine(LightUpButtons(menu_Play));
					}
					
					break;
				case "<":
					
					// The arrow's parent holds that option's DigitManager among its children; this
					// steps it down by one while it is above its minimum.
					hit.collider.transform.parent.GetComponentInChildren<DigitManager>().IncreaseValue(false);
					
					_editedString = string.Empty;

					break;
					
				case ">":
					
					// Steps the same DigitManager up by one while it is below its maximum.
					hit.collider.transform.parent.GetComponentInChildren<DigitManager>().IncreaseValue(true);
					
					_editedString = string.Empty;

					break;
					
				default:
					// Any other collider name is only logged.
					Debug.Log(hit.collider.name);
					break;
				}
			}		
		}
	}


	
	/// <summary>
	/// Restores the camera light and the connect buttons that Launch_Connect faded out.
	/// </summary>
	public void ConnectionFailed(){
		StartCoroutine(CameraLightUp());
		StartCoroutine(LightUpButtons(menu_Connect));
	}
}
