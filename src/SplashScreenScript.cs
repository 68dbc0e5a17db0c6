/*
 * Fades a splash texture in and then out, then loads MenuScene.
 */
using UnityEngine;

public class SplashScreenScript : MonoBehaviour {

	public GUITexture splashScreenTexture; // void of type GUITexture...

	//Alpha Controll Variables
	private float alphaIncrementRate = 0.003f; // Speed in which the alphavalue of the image is changing
	private float maxAlpha = 0.5f; // alpha value maximum (max => visible)
	private Color GUIColor; //init
	private float currentAlpha; //init
	private float nextIncrement; //init
	private bool splashScreenMaxAlphaHit; //init

	void Start () {
		splashScreenMaxAlphaHit = false; // have not reached maximum yet
		GUIColor = splashScreenTexture.color;
		GUIColor.a = currentAlpha;
		splashScreenTexture.color = GUIColor;
		// Holds the texture at zero alpha for the first second.
		nextIncrement = Time.time + 1;
	}

	void OnGUI () { // Void of type drawing on the GUI
		
	}

	void Update () { // Void, no return value
		if(currentAlpha<maxAlpha && !splashScreenMaxAlphaHit && Time.time > nextIncrement)
		{ // when the current alpha is less than the max, and the maxAlpha has not been hit, and i the time has surpassed nextIncrement
			// alphaIncrementRate is both the alpha step and the minimum seconds between steps; at
			// normal frame rates that means one step per frame, about 167 steps to pass 0.5.
			nextIncrement = Time.time + alphaIncrementRate;
			currentAlpha += alphaIncrementRate;
			GUIColor.a = currentAlpha;
			splashScreenTexture.color = GUIColor;
			if (currentAlpha>maxAlpha){
				splashScreenMaxAlphaHit = true;
			}
		}else if (currentAlpha>0 && Time.time > nextIncrement)
		{ // if the current alpha is more than 0 and the time gone has surpasssed nextIncrement
			nextIncrement = Time.time + alphaIncrementRate;
			currentAlpha -= alphaIncrementRate;
			GUIColor.a = currentAlpha;
			splashScreenTexture.color = GUIColor;
			// The fade out walks back down from just above 0.5 in the same steps, and the scene
			// loads once alpha goes negative.
			if(GUIColor.a<0){
				Application.LoadLevel("MenuScene"); // LEVEL IS SET
			}
		}
	}
}
