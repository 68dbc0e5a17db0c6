using UnityEngine;

public class CharSoundController : MonoBehaviour {

    public AudioSource Death;
    public AudioSource ShootPlayer;
    public AudioSource ShootNothing;
    public AudioSource Alarm;
    public AudioSource RailGunShoot;

    public AudioSource FootStep01;
    public AudioSource FootStep02;
    public AudioSource FootStep03;
    public AudioSource FootStep04;

    public AudioSource WaterFootStep01;
    public AudioSource WaterFootStep02;
    public AudioSource WaterFootStep03;
    public AudioSource WaterFootStep04;

    public AudioSource OnJump;
    public AudioSource Landing;
    public AudioSource DrippingWater;

    public AudioSource Cloak;
    public AudioSource CloakInterference;
    public AudioSource CloakFail;

    AudioSource[] audioSources;
    bool soundsAreStopped = false;
    Animator playerAnimator;
    AudioSource[] footSteps;
    float footStep;
    bool isFootStepPlaying;
    bool inWater;

    int lastFootStep;

    // Use this for initialization
	void Start () {
        soundsAreStopped = false;
        isFootStepPlaying = false;
        lastFootStep = 0;

        //This gets all the audio clips and puts them into audio sources
        audioSources = transform.Find("SoundEmitter").GetComponents<AudioSource>();

        Death = audioSources[0];

        ShootPlayer = audioSources[1];
        ShootNothing = audioSources[2];
        Alarm = audioSources[3];
        RailGunShoot = audioSources[4];

        FootStep01 = audioSources[5];
        FootStep02 = audioSources[6];
        FootStep03 = audioSources[7];
        FootStep04 = audioSources[8];

        WaterFootStep01 = audioSources[9];
        WaterFootStep02 = audioSources[10];
        WaterFootStep03 = audioSources[11];
        WaterFootStep04 = audioSources[12];

        OnJump = audioSources[13];
        DrippingWater = audioSources[14];

        CloakInterference = audioSources[15];
        Landing = audioSources[16];
        CloakFail = audioSources[17];
        Cloak = audioSources[18];

        //Get the animator for footstep sounds
        playerAnimator = GetComponentInChildren<Animator>();
        
        //Puts it in an array for looping and random
        footSteps = new AudioSource[8];

        footSteps[0] = audioSources[5];
        footSteps[1] = audioSources[6];
        footSteps[2] = audioSources[7];
        footSteps[3] = audioSources[8];

        footSteps[4] = audioSources[9];
        footSteps[5] = audioSources[10];
        footSteps[6] = audioSources[11];
        footSteps[7] = audioSources[12];
	}
	
	// Update is called once per frame
	void Update () {
        //stop all sounds if the client Multi Manager pause gui is on
        if (!soundsAreStopped &&
            GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManagerScript>().clientDiscWindowVisible)
        {
            StopAllSounds();
        }
        else
        {
            soundsAreStopped = false;
        }
	}

    void FixedUpdate()
    {

        GenerateFootStepsSounds();

    }

    void GenerateFootStepsSounds()
    {
        //makes sure the animation file for footsteps is playing
        footStep = playerAnimator.GetFloat("FootStep");
        if (footStep > 0 && !isFootStepPlaying)
        {
            isFootStepPlaying = true;
            
            //keeps the same footstep sound from repeating
            int random = lastFootStep;
            while (lastFootStep == random)
            {
                //pick one of the land footstep sounds
                if (!inWater)
                {
                    random = UnityEngine.Random.Range(0, 4);
                }
                //pick one of the water footstep sounds
                else
                {
                    random = UnityEngine.Random.Range(4, 8);
                }
            }
            footSteps[random].Play();
            lastFootStep = random;
        }
        else if (footStep == 0)
        {
            isFootStepPlaying = false;
        }
    }
   
    //this stops every sound in the audioSources array when the user pauses the game
    public void StopAllSounds()
    {
        foreach(AudioSource sound in audioSources)
        {
            sound.Stop();
        }
        soundsAreStopped = true;
    }

    void OnTriggerEnter(Collider collider)
    {
        //Check if player has entered water and paddle sound play
        if (collider.tag == "Water")
        {
            inWater = true;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        //Check if player has exited water and paddle sound should stop if its a character
        if (collider.tag == "Water")
        {
            inWater = false;

            DrippingWater.Play();
        }
    }
}
