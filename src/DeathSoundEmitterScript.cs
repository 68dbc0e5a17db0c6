using UnityEngine;
using System.Collections;

public class DeathSoundEmitterScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        //Make this object destroy itself after it is no longer needed to be playing the sounds
        StartCoroutine(SelfDestroy());
	}

    void Start()
    {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    //Destroys the object
    IEnumerator SelfDestroy()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
