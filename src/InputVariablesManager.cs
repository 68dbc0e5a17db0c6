/*
 * Collects the main menu's option widgets by their scene object names at start, fills the three
 * text fields from PlayerPrefs or a default, and restores the map selection. The getters read the
 * widgets on each call, so they return whatever the player has changed since start rather than a
 * copy taken in Start.
 */
using UnityEngine;

public class InputVariablesManager : MonoBehaviour
{
	/// <summary>
	/// All of these are filled by GameObject.Find in Start, so objects with exactly these names
	/// must exist, or the chained component lookup fails.
	/// </summary>
	VolumetricText serverName;
	VolumetricText playerName;
	VolumetricText ipToConnect;
	DigitManager contrast;
	DigitManager fov;
	DigitManager mapIndex;
	DigitManager sensitivity;
	DigitManager volume;
	
	void Start ()
	{
		// get serverName
		serverName = GameObject.Find("Server Name").GetComponentInChildren<VolumetricText>();
		playerName = GameObject.Find("Your Name").GetComponentInChildren<VolumetricText>();
		ipToConnect = GameObject.Find("Server IP").GetComponentInChildren<VolumetricText>();
		contrast = GameObject.Find("Contrast").GetComponent<DigitManager>();
		fov = GameObject.Find("Field of view").GetComponent<DigitManager>();
		mapIndex = GameObject.Find("Map").GetComponent<DigitManager>();
		sensitivity = GameObject.Find("Mouse Sensitivity").GetComponent<DigitManager>();
		volume = GameObject.Find("Volume").GetComponent<DigitManager>();

		
		// show save data in strings
		if(	PlayerPrefs.GetString("serverName") != string.Empty)
		{
			serverName.activeString = PlayerPrefs.GetString("serverName");
		}
		else
		{
			serverName.activeString = "Server";
		}
		
		if(	PlayerPrefs.GetString("playerName") != string.Empty)
		{
			playerName.activeString = PlayerPrefs.GetString("playerName");
		}
		else
		{
			playerName.activeString = "Player";
		}

		if(	PlayerPrefs.GetString("connectToIP") != string.Empty)
		{
			ipToConnect.activeString = PlayerPrefs.GetString("connectToIP");
		}
		else
		{
			ipToConnect.activeString = "127.0.0.1";
		}

		// GetInt returns 0 when selectedLevel was never saved, so the map selector then starts at
		// index 0.
		mapIndex.floatValue = PlayerPrefs.GetInt("selectedLevel");

	}

	// Getters for all the variables created in options
	public string getServerName(){
		return serverName.activeString;
	}

	public string getPlayerName(){
		return playerName.activeString;
	}
	
	public string getIpToConnect(){
		return ipToConnect.activeString;
	}

	public float getContrast(){
		return contrast.floatValue;
	}

	public float getFoV(){
		return fov.floatValue;
	}

	public float getMapIndex(){
		return mapIndex.floatValue;
	}
	
	public float getSensitivity(){
		return sensitivity.floatValue;
	}
	
	public float getVolume(){
		return volume.floatValue;
	}
}
