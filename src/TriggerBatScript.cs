/*
 * Fires the bat trap when an object whose root carries CloakWeapon enters while uncloaked. It
 * plays the sound and the child particles and flickers the child light for one second, then
 * ignores entries for coolDown seconds.
 */
using UnityEngine;

public class TriggerBatScript : MonoBehaviour
{
	private float countDown; //activation-countdown
	public float coolDown = 5f; //default: 5f. The time until the bat-trap gets ready again.

	void Start ()
	{
		countDown = 0; //sets the countDown to 0.
	}

	void FixedUpdate ()
	{
		// Inside FixedUpdate, deltaTime is the fixed step, so countDown drops in seconds; the trap
		// rearms at zero or below.
		if (countDown > 0) {
			//if the countDown is above 0 decrement it.
			countDown -= Time.deltaTime;
		}
	}

	//Gets triggered if an object enters the gameobject's trigger collider.
	void OnTriggerEnter (Collider collider)
	{
		//if bat-trap is not active and player is not cloaked.
		if (countDown <= 0 && !collider.transform.root.GetComponent<CloakWeapon>().isCloaked) 
		{
			//set the bat-trap to active
			countDown = coolDown;
			//start the sound
			audio.Play ();
			//start the particle system
			this.GetComponentInChildren<ParticleSystem> ().Play ();
			//start the flickering light
			this.GetComponentInChildren<Flickering> ()._lightBat = true;
			//stop the flickering light after 1 second
			StartCoroutine (this.GetComponentInChildren<Flickering> ().CoolDown ());
		}
	}


}
