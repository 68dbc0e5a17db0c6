using UnityEngine;

public class SkipToProtoypeScript : MonoBehaviour {

	public bool skipToPrototype;


	// Use this for initialization
	void Awake() {
		DontDestroyOnLoad (gameObject);
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {


	}
}
