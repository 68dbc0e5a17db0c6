using UnityEngine;

public class ShatteredCharacterScript : MonoBehaviour {

    public int roundsSinceCreated;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void IncrementRoundSinceCreated()
    {
        roundsSinceCreated++;

        if (roundsSinceCreated >= 2)
        {
            Destroy(gameObject);
        }
    }
}
