/*
 * Picks one of several GUITexture images from actualEnergy on each physics step.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour
{

	public Texture[] eneryBarTextures; //An array of textures, indexed by the current amount of energy
	private int textureIndex; // The current selected texture.
	private float _actualEnergy; //the real amount of energy.

	//gets and sets the current amount of energy.
	public float actualEnergy{
		get{return _actualEnergy;}
		set{_actualEnergy = value;}
	}
	
	void Start (){
		textureIndex = 0;
	}

	void FixedUpdate ()
	{
		guiTexture.texture = eneryBarTextures [textureIndex];

		if (_actualEnergy > 1.0f) {_actualEnergy = 1.0f;}
		// Capped at 1 and scaled by 16: 0.5 picks texture 8 and full energy picks 16, so 17
		// textures are needed; the new index is shown on the next step.
		textureIndex = (int) (16*_actualEnergy);
	}

}
