using UnityEngine;

public class DyingCharacterScript : MonoBehaviour {

    //The shattered copy will be created as soon as the dying animation is done
    public GameObject shatteredCharacter;

    GameObject shatteredCharCopy;
    Animation playerAnimation;

	// Use this for initialization
	void Start () {
        playerAnimation = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () {
        //When the animation is done
        if (!playerAnimation.isPlaying)
        {
            //Create a new shattered clone in same spot and rotation
            shatteredCharCopy = Instantiate(shatteredCharacter, transform.position, transform.rotation) as GameObject;

            //Change its name so it doesn't look like clone
            shatteredCharCopy.name = "DeadCharacter";

            //Destroy the original pawn that is dying
            Destroy(gameObject);
        }
	}
}
