/*
 * Waits for the object's legacy animation to finish, then replaces the object with a spawned copy
 * of the shattered prefab at the same position and rotation.
 */
using UnityEngine;

public class DyingCharacterScriptForAnimation : MonoBehaviour {

    public GameObject shatteredCharacter;

    private Animation playerAnimation;
    private GameObject shatteredCharCopy;

	// Use this for initialization
	void Start () 
    {
        playerAnimation = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (playerAnimation.isPlaying == false)
        {
            shatteredCharCopy = Instantiate(shatteredCharacter, transform.position, transform.rotation) as GameObject;
            // The intro scene later looks this copy up by exactly this name.
            shatteredCharCopy.name = "DeadCharacter";
            Destroy(gameObject);
        }
	}
}
