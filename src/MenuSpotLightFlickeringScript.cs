/*
 * Makes a light waver by nudging its intensity up or down by 0.2 at random each frame.
 */
using UnityEngine;

/// <summary>
/// This script handles the Flickering of the spotlight in the MenuScene
/// It is not possible to turn the light off and on again in less than one frame.
/// So doing that looks nasty. This function just randomly turns the intenisty of the light a bit up or down.
/// </summary>
public class MenuSpotLightFlickeringScript : MonoBehaviour
{
	

	void Start ()
	{
	}

	void Update ()
	{


		//..flickers with an probability of 50%, ergo it flickers 30 times a second
		if (Random.value > 0.5f) {
				// The bounds are checked before the step, so intensity drifts between roughly 0
				// and just over 8; for example, 7.9 can rise to 8.1.
				if(light.intensity<8)
					light.intensity+=0.2f;
			} 
		else {
				if(light.intensity>0)
					light.intensity-=0.2f;
			}

	}
}
