using UnityEngine;

//Made on a client once it knows the map: holds the local player's name, hands it to the player database
//(which sends it to every peer's player list) and to the spawn manager, and is read by CharName
public class PlayerName : MonoBehaviour {

    public string playerName;

	void Start () {
        playerName = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManagerScript>().playerName;

        PlayerDatabase dataScript = GameObject.Find("MultiplayerManager").GetComponent<PlayerDatabase>();
        dataScript.playerName = playerName;
        dataScript.nameSet = true;

        GameObject.Find("SpawnManager").GetComponent<SpawnScript>().playerName = playerName;
	}
}
