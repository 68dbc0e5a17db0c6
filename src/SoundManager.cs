/*
 * Plays menu and game music from the first two AudioSources on this object; Start overwrites any
 * Inspector assignments, so at least two must exist, in that order.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public AudioSource MenuTheme;
	public AudioSource GameTheme;
	private AudioSource[] audioSources;
	public SpawnScript spawnScript;
	
	void Start (){
		audioSources = transform.GetComponents<AudioSource>();
		MenuTheme = audioSources[0];
		GameTheme = audioSources[1];
	}	

	//Stops the menu theme
	public void StopMenuTheme(){
		MenuTheme.Stop ();
	}
	
	//starts the game theme
	public void StartGameTheme(){
		GameTheme.Play ();
	}
}
