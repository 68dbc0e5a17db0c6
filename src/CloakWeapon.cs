using UnityEngine;
using System.Collections;

public class CloakWeapon : MonoBehaviour {

    //The duration of the cloak - determined by the game variables
    float cloakDuration;

    //The max fog value
    float maxFogValue;
    float fogFadeSpeed;

    //Tells whether or not the player is currently cloaked
    public bool isCloaked = false;

    RailGunWeapon railGunWeaponScript;
    CharGlowController glowControllerScript;
    CharMovementController movementControllerScript;
    CharSoundController charSoundController;
    PlayerDatabase dataScript;

	// Use this for initialization
	void Start () {
        if (networkView.isMine)
        {
            railGunWeaponScript = gameObject.GetComponentInChildren<RailGunWeapon>();
            glowControllerScript = gameObject.GetComponentInChildren<CharGlowController>();
            movementControllerScript = gameObject.GetComponentInChildren<CharMovementController>();
            charSoundController = this.transform.GetComponent<CharSoundController>();
            
            dataScript = GameObject.Find("MultiplayerManager").GetComponent<PlayerDatabase>();

            isCloaked = false;

            cloakDuration = GameVariables.cloakDuration;
            maxFogValue = GameVariables.maxFogValue;
            fogFadeSpeed = GameVariables.fogFadeSpeed;
        }
        else
        {
            this.enabled = false;
        }
	}

    //Uses the railgun weapon to cloak and uses all the charge
    public void Cloak()
    {
        if (railGunWeaponScript.isRailGunCharged)
        {
            if (!isCloaked)
            {
                isCloaked = true;

                //Saves that you used the cloak this level
                dataScript.SaveStat_UsedCloak();

                //Make the timer go for cloak
                StartCoroutine(CloakTimer());

                movementControllerScript.SpeedBoost(0.5f);

                //Empty the energy
                EmptyCharge();

                FogFadeIn();

                //So that people can still hear who is cloaked
                charSoundController.Cloak.Play();

                networkView.RPC("PlayInterference", RPCMode.Others);
            }
        }
        else
        {
            charSoundController.CloakFail.Play();
        }
    }

    [RPC]
    void PlayInterference()
    {
        charSoundController = this.transform.GetComponent<CharSoundController>();
        charSoundController.CloakInterference.Play();
    }

    //Sets the charge to 0.5 and turns off the light
    void EmptyCharge()
    {
        railGunWeaponScript.chargedAmount = 0.5f;
        glowControllerScript.Unlight();
    }

    //Keeps the character cloaked for the cloak duration, then un-cloaks them
    IEnumerator CloakTimer()
    {
        //Replace the recharge time with the cloak duration (to play one at a time)
        railGunWeaponScript.OverrideNextChargeTime(cloakDuration);

        yield return new WaitForSeconds(cloakDuration - fogFadeSpeed);

        StartCoroutine(FogFadeOut());

        yield return new WaitForSeconds(fogFadeSpeed);

        isCloaked = false;

        movementControllerScript.SpeedBoost(0);
    }

    void FogFadeIn()
    {
        RenderSettings.fogDensity = maxFogValue;
    }

    IEnumerator FogFadeOut()
    {
        while (RenderSettings.fogDensity > 0)
        {
            RenderSettings.fogDensity -= (maxFogValue * Time.deltaTime) * fogFadeSpeed;

            yield return null;
        }

        if (RenderSettings.fogDensity < 0)
        {
            RenderSettings.fogDensity = 0;
        }
    }
}
