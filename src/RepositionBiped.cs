using UnityEngine;

//This script is attached to the biped so that it will end up staying directly behind the parent object.
//No matter what rotation it switches to this script will set it back to what it originally was
public class RepositionBiped : MonoBehaviour {

    Vector3 originalPos;
	// Use this for initialization
	void Start () {
        originalPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
        if (transform.localPosition != originalPos)
        {
            transform.localPosition = originalPos;
        }

        if (transform.localRotation != Quaternion.identity)
        {
            transform.localRotation = Quaternion.identity;
        }
	}
}
