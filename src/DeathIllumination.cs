using UnityEngine;

public class DeathIllumination : MonoBehaviour {

    //The material of the character the client is playing as
    SkinnedMeshRenderer playerSkin;

	// Use this for initialization
	void Awake () {
	
	}

    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
