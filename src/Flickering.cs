/*
 * Toggles this object's light at random while _lightBat is set; CoolDown, run as a coroutine by
 * the trap trigger, ends the effect after one second with the light off.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This script handles the Flickering of the light in the Bat-Trap
/// It is not possible to turn the light off and on again in less than one frame.
/// So doing that looks nasty. Therefore there exists a flag &quot;_lightBat&quot;
/// which denotes if the light should be flickering or not.
/// If the flag is true it should be flickering.
/// It is not in use unless the player hits the bat-trap.
/// </summary>
public class Flickering : MonoBehaviour
{
	public bool _lightBat; //the Flag, which denotes if the light should be flickering or not.

	void Start ()
	{
	}

	void Update ()
	{
		//If the light should be flickering...
		if (_lightBat) {
			//..flickers with an probability of 50%, ergo it flickers 30 times a second
			if (Random.value > 0.5f) {
				// Each frame has an even chance of toggling, so the light changes state on about
				// half the frames rather than on a fixed rhythm.
				if (light.enabled == true) {
					light.enabled = false;
				} else {
					light.enabled = true;
				}
			}
		}
	}

	//This function will make the bat-trap inactive for 1 second.
	public IEnumerator CoolDown ()
	{
		//wait 1 second
		yield return new WaitForSeconds (1);
		//turn off the light
		light.enabled = false;
		//and turn off flickering
		_lightBat = false;
	}
}
