/*
 * Plays a character's step, shoot and crumble sounds; the step sound is started or stopped, while
 * the other two play once per call.
 */
using UnityEngine;

public class AnimableCharSoundEmitter : MonoBehaviour 
{

    private AudioSource StepLoop;
    private AudioSource Shoot;
    private AudioSource Crumble;

    private AudioSource[] audioSources;	
	// Use this for initialization
	void Start () 
    {
        audioSources = GetComponents<AudioSource>();

        // Roles follow component order: the first source is steps, the second shoot, the third
        // crumble; fewer than three sources throws on indexing.
        StepLoop = audioSources[0];
        Shoot = audioSources[1];
        Crumble = audioSources[2];

	}
	
	// Update is called once per frame
	void Update () 
    {}

    public void PlayStepSound(bool play)
    {
        if(play)
        {
 
            StepLoop.Play();
        }
        else
        {
            StepLoop.Stop();
        }
    }

    public void PlayShootSound()
    {
        Shoot.Play();
    }
    public void PlayCrumbleSound()
    {
        Crumble.Play();
    }
}
