using UnityEngine;

public class CharName : MonoBehaviour {

    public string MyName;

    PlayerDatabase dataScript;
    GameObject character;

	// Use this for initialization
	void Awake () {
        if (networkView.isMine && Network.peerType != NetworkPeerType.Server)
        {
            MyName = GameObject.Find("NameManager").GetComponent<PlayerName>().playerName;
            networkView.RPC("UpdateMyNameEverywhere", RPCMode.AllBuffered, MyName);
        }
        else
        {
            this.enabled = false;
        }
	}

    void Start()
    {

    }

	// Update is called once per frame
	void Update () {
	
	}

    //This changes the name of the character object on all clients
    [RPC]
    void UpdateMyNameEverywhere(string pName)
    {
        gameObject.name = pName;
        MyName = pName;
    }
}
