using UnityEngine;
using System.Collections;

public class RailGunWeapon : MonoBehaviour 
{
	public Transform projectile;
    public string playerWhoShotName;
    public NetworkViewID playerWhoShotID;
	private Transform cameraTransform;

	private Vector3 launchPosition;

    public float chargedAmount;
    public bool isRailGunCharged;
    private float coolDownTime;
    private float chargeRate;
    private float dischargeRate;             // time that it takes for the railgun charge to begin decreasing when the player has stopped

    private float chargeDecreaseAmount;     // rate at which charge will decrease per tick

	private float nextCharge;

    private bool hasStopped;
    private bool inCoolDown;

    RaycastHit hit;

    public GameObject overHeatingPlane;
    private Color planeColor;
    private bool overHeating;

    private CharGlowController glowControllerScript;
    private RailGunProjectileBehaviour railGunProjectileBehaviourScript;
    private CharMovementController charMovementControllerScript;
    private CharSoundController charSoundController;
    private CharAnimationController animationControllerScript;
	private PlayerDatabase dataScript;
    private CharHudDisplay charHudScript;

    public void ChargeCheat()
    {
        chargedAmount = 1f;
    }

	// Use this for initialization
	void Start () 
    {
	    if(!networkView.isMine)
        {
            enabled = false;
        }

        cameraTransform = transform.FindChild("PlayerCamera");
        glowControllerScript = gameObject.GetComponentInChildren<CharGlowController>();
        charMovementControllerScript = gameObject.GetComponentInChildren<CharMovementController>();
        charSoundController = transform.GetComponent<CharSoundController>();             // sound for shooting and charging the railgun is under the same set of audio sources as the flare
        animationControllerScript = GetComponent<CharAnimationController>();
        dataScript = GameObject.Find("MultiplayerManager").GetComponent<PlayerDatabase>();
        charHudScript = gameObject.GetComponentInChildren<CharHudDisplay>();

        nextCharge = 0.0f;
        hasStopped = false;
        inCoolDown = false;
        coolDownTime = GameVariables.railgunCooldownTime;
        chargeRate = GameVariables.railgunChargeRate;
        dischargeRate = GameVariables.railgunDischargeRate;

        chargeDecreaseAmount = 0.0f;
	}

    void Update()
    {
        if (overHeating)
        {
            planeColor = overHeatingPlane.GetComponent<MeshRenderer>().material.color;
            planeColor.r -= 0.01f;
            planeColor.g -= 0.01f;
            planeColor.b -= 0.01f;

            overHeatingPlane.GetComponent<MeshRenderer>().material.color = planeColor;
        }
    }

	void FixedUpdate () 
    {
        RailGunCoolDown();

        RailGunCharge();

        if(rigidbody.IsSleeping() && chargedAmount > 0f && hasStopped == false)                      // begin decreasing the kinetic charge once the player has stopped
        {
            hasStopped = true;
            StartCoroutine("RailGunDischarge");
        }
        else if(!rigidbody.IsSleeping() && hasStopped == true)
        {
            hasStopped = false;
            StopCoroutine("RailGunDischarge");
            chargeDecreaseAmount = 0f;
        }

        charHudScript.ModifyEnergyBar(chargedAmount);
    }
    /// <summary>
    /// Overheating cooldown animation effect.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Overheating()
    {
        overHeating = true;
        planeColor.r = 1f;
        planeColor.b = 1f;
        planeColor.g = 1f;
        planeColor.a = 1f;

        overHeatingPlane.GetComponent<MeshRenderer>().material.color = planeColor;

        overHeatingPlane.GetComponent<MeshRenderer>().enabled = true;

        yield return new WaitForSeconds(1.5f);

        overHeatingPlane.GetComponent<MeshRenderer>().enabled = false;

        overHeating = false;
    }
    /// <summary>
    /// Increases or decrease the charge meter based on the amount of light received from the glow controller
    /// </summary>
    private void RailGunCharge()
    {
        if(!isRailGunCharged && !inCoolDown)
        {
		if(Screen.lockCursor && glowControllerScript.RetrievePlayerLightValues("speed") > 0)
        {
		    chargedAmount += glowControllerScript.RetrievePlayerLightValues("illumination") * chargeRate;        // Charge the gun based on the lighting and the speed of the character
        }
        }
        if (chargedAmount >= 1.0f)                                                                                // if charged amount reaches 1.0f the gun is fully charged
        {
            chargedAmount = 1.0f;                                                                                // gun is now fully charged
            isRailGunCharged = true;
            animationControllerScript.Aim(true);
        }
        else if(chargedAmount < 1.0f)
        {
            isRailGunCharged = false;
            animationControllerScript.Aim(false);
        }
    }

    private void RailGunCoolDown()
    {
        if (Time.time < nextCharge)
        {
            inCoolDown = true;          // the gun is in it's cool down period and therefore it cannot charge while in this period so
                                        // the player cannot fire
        }
        else
        {
            inCoolDown = false;
        }
    }

    /// <summary>
    /// Decreases the amount of charge in the charge meter at the charge decrease rate
    /// </summary>
    private IEnumerator RailGunDischarge()
    {
        yield return new WaitForSeconds(dischargeRate);               // Wait for x amount of seconds once charger meter has stopped increasing.

        while (hasStopped == true && chargedAmount >= 0f)		// Decrease meter while the kinetic energy is active.
        {
            chargeDecreaseAmount += 0.0001f;                              // Increase the delta change of the charge bar
            chargedAmount -= chargeDecreaseAmount;                        // Continue to decrease the charging bar
            yield return new WaitForSeconds(Time.fixedDeltaTime);         // Wait FixedUpdate period
        }
        chargeDecreaseAmount = 0f;                                        // Reset the delta change of the charge bar
    }

    private IEnumerator EmptyCharge()
    {
        chargedAmount = 0f;
        yield return new WaitForSeconds(0.2f);
    }
	
	/// <summary>
	/// Fires the charged railgun from the camera, damages the player that was hit and shows the laser locally and over the network
	/// </summary>
	public bool RailGunFire()
	{
        if(isRailGunCharged)
        {
		    launchPosition = cameraTransform.TransformPoint(0,0,0.2f);

            if (Physics.Raycast(launchPosition, cameraTransform.forward, out hit) && hit.transform.tag == "Player" && hit.transform.name != transform.name)
            {
                var charDamageControllerScript = hit.transform.GetComponentInChildren<CharHealthAndDamageController>();

                charDamageControllerScript.myAttacker = transform.name;
                charDamageControllerScript.iWasJustAttacked = true;
                charDamageControllerScript.hitByRailGun = true;

				dataScript.SaveStat_KilledPlayer();

            }

            StartCoroutine(Overheating());
			dataScript.SaveStat_ShotFired();
            animationControllerScript.Shoot();
            StartCoroutine(glowControllerScript.Flash(5f, 15f));
            charSoundController.RailGunShoot.Play();
		    nextCharge = Time.time + coolDownTime;
            isRailGunCharged = false;
            StartCoroutine(EmptyCharge());
            charMovementControllerScript.ShootBrake();

            if (hit.transform == null)                                    // a miss ends the laser far along the aim
                hit.point = launchPosition + cameraTransform.forward * 1000f;
            projectile.GetComponent<RailGunProjectileBehaviour>().InitializeLaser(hit.point);
            networkView.RPC("NetworkSetRailGunProjectile", RPCMode.Others, hit.point);
            return true;
        }
        else
        {
            charSoundController.ShootNothing.Play();
            return false;
        }
	}
    public void OverrideNextChargeTime(float newTime)
    {
        nextCharge = Time.time + newTime;
    }


    [RPC]
    private void NetworkSetRailGunProjectile(Vector3 endPosition)
    {
        charSoundController = transform.GetComponent<CharSoundController>();
        charSoundController.RailGunShoot.Play();
        projectile.GetComponent<RailGunProjectileBehaviour>().InitializeLaser(endPosition);
    }

}
