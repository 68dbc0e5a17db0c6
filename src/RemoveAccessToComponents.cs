using UnityEngine;

public class RemoveAccessToComponents : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (networkView.isMine)
        {

        }
        //Disable certain scripts and components if instantiated locally in order to lower bandwidth
        else
        {
            gameObject.GetComponentInChildren<GUILayer>().enabled = false;
            gameObject.GetComponentInChildren<AudioListener>().enabled = false; 
            this.enabled = false;
        }
	}
}
