/*
 * Runs a short death view. Once InitializeMovement gives it the killer's position, the camera
 * drifts up and back while turning toward a target rotation aimed there, with 0.2 added to its raw
 * quaternion y component. After five seconds it clears SpawnScript's playingDeathAnimation and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

public class DeathCameraBehaviour : MonoBehaviour{
	
	private SpawnScript spawnScript;	
	private bool initialized;
	private Vector3 targetPosition;
	private Quaternion targetRotation;
	private Quaternion initialRotation;
	
	IEnumerator Start ()
	{
		// Start is a coroutine, so the five-second timer starts on spawn whether or not
		// InitializeMovement was called.
		yield return new WaitForSeconds(5); //wait 5 seconds
		SelfDestroy();//call the destory method.
	}

	/// <summary>
	/// Update this instance. If the object is initialized, it needs to move.
	/// The camera moves away from the players character, and is focussed on the bullet which killed him.
	/// </summary>
	void Update ()
	{
		if(initialized){
				// Moves in local space at 0.4 units per second up and about 0.67 back, roughly 2
				// and 3.3 units over the five seconds.
				transform.Translate(Vector3.up * Time.deltaTime/2.5f);		
				transform.Translate(Vector3.back * Time.deltaTime/1.5f);
				// Each frame covers a deltaTime/1.5 share of the remaining turn, so the turn slows
				// as it nears the target.
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, targetRotation, Time.deltaTime/1.5f);
			}
	}
	
	/// <summary>
	/// This method gets called from the spawnscript, after it passes the position of the bullet/player which killed you.
	/// </summary>
	/// <param name="Killerposition">Killerposition -- the position of the bullet/unit which destroyed you.</param>
	public void InitializeMovement(Vector3 Killerposition){
		//save the actual rotation of the camera
		initialRotation = this.transform.rotation;
		//make the camera look at the Killerposition
		transform.LookAt(Killerposition);
		//save this rotation as a target rotation
		targetRotation = this.transform.rotation;
		// alter the target rotation a bit, to the right.
		targetRotation.y += 0.2f;
		//restore the original position.
		this.transform.rotation = initialRotation;
		//and set the camera is now initialized
		initialized = true;
	}
	
	/// <summary>
	/// this gets called when 5 seconds are over!
	/// Killes the gameobject, and notes that dying process for the spawnscript, so it in turns can start the  spawn process now.
	/// </summary>
	void SelfDestroy(){
		//find the spawn script..
		spawnScript = GameObject.Find ("SpawnManager").GetComponent<SpawnScript> ();
		//note that the death animation has ended. So the spawnscript can continue the spawn process.
		spawnScript.playingDeathAnimation = false;
		//KILL the gameobject.
		Destroy (gameObject);
	}
	
}
