/*
 * Controls how strongly a player glows through the skin material's _Illum value and a light's
 * intensity and range. UpdateGlow sets a new illumination, light values and change rate. Each
 * Update then moves illumination by Time.deltaTime times speedInverse and lerps light intensity
 * and range from their initial to their target values with the same t, so a negative rate fades
 * the player back to dark. On the owning peer, glow changes are forwarded to
 * NetworkMovementUpdate, and time spent below 0.1 illumination is saved to PlayerDatabase. Targets
 * raised above the GameVariables maximums are lowered back by ResetMaxValues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharGlowController : MonoBehaviour
{
    public Light playerLight;
    SkinnedMeshRenderer playerSkin;
    SpawnScript spawnScript;
    CloakWeapon cloakWeaponScript;
    NetworkMovementUpdate networkUpdateScript;
    PlayerDatabase dataScript;

    string meshToRender;

    float maxLightIntensity;
    float maxLightRange;

    float initialLightIntensity;
    float initialLightRange;
    float initialIllumination;

    float targetLightIntensity;
    float targetLightRange;
    float targetIllumination;

    float currentIllumination;

    float speedInverse;
    float t;

    bool timerIsRunning;
    float timeTimerstarted;

    void Start()
    {
        maxLightIntensity = GameVariables.maxLightIntensity;
        maxLightRange = GameVariables.maxLightRange;

        initialIllumination = 0;
        initialLightIntensity = 0;
        initialLightRange = 5;

        targetIllumination = 1;
        targetLightIntensity = maxLightIntensity;
        targetLightRange = maxLightRange;

        cloakWeaponScript = GetComponent<CloakWeapon>();
        networkUpdateScript = GetComponent<NetworkMovementUpdate>();
		dataScript = GameObject.Find("MultiplayerManager").GetComponent<PlayerDatabase>();

        // The owner renders the "perso_bras" mesh and other peers render "perso"; every other
        // skinned mesh is disabled. If no child has the name, playerSkin stays null.
        if (networkView.isMine)
            meshToRender = "perso_bras";
        else
            meshToRender = "perso";

        SkinnedMeshRenderer[] skins = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer s in skins)
        {
            if (s.name == meshToRender)
                playerSkin = s;
            else
                s.enabled = false;
        }

        playerSkin.material.SetFloat("_Illum", initialIllumination);
        playerLight.intensity = initialLightIntensity;
        playerLight.range = initialLightRange;
        playerSkin.castShadows = true;

        // A negative rate makes illumination fall each frame. Lerp clamps t to 0..1, so the fade
        // stops at the initial values.
        speedInverse = -1f;
    }

    void Update()
    {
        // A glowing player casts no shadow; shadows return only when illumination is back at 0.
        if (currentIllumination > 0)
            playerSkin.castShadows = false;
        else
            playerSkin.castShadows = true;

        // Illumination itself is the lerp parameter, since lerping from 0 to 1 returns t
        // unchanged. For example, with illumination 0.5, rate -1 and deltaTime 0.02, t is 0.48:
        // intensity becomes 0.48 times the target, and range becomes 5 + 0.48 × (target range −
        // 5).
        t = currentIllumination + Time.deltaTime * speedInverse;

        currentIllumination = (Mathf.Lerp(initialIllumination, targetIllumination, t));
        playerSkin.material.SetFloat("_Illum", currentIllumination);

        playerLight.intensity = Mathf.Lerp(initialLightIntensity, targetLightIntensity, t);
        playerLight.range = Mathf.Lerp(initialLightRange, targetLightRange, t);

        if (networkView.isMine)
        {
            // The timer starts when illumination falls below 0.1. When illumination rises above
            // 0.1 again, the elapsed seconds are saved.
            if (!timerIsRunning && currentIllumination < .1f)
            {
                timerIsRunning = true;
                timeTimerstarted = Time.time;
            }

            if (timerIsRunning && currentIllumination > .1f) 
            {
                timerIsRunning = false;

                dataScript.SaveStat_timeSpentTurnedOff(Time.time - timeTimerstarted);
            }

        }

        ResetMaxValues();
    }

    public void SwitchLight(float lightChangeRate)
    {
        // While cloaked, the rate is left unchanged. A lightChangeRate of 0.5 gives +2 per second,
        // so illumination goes from 0 to full in half a second.
        if (cloakWeaponScript.isCloaked == false)
            speedInverse = 1 / lightChangeRate; 
    }

    public void UpdateGlow(float newIllumination, float newLightIntensity, float newLightRange, float lightChangeRate)
    {
        // The target is only raised above the maximum here; values at or below it leave the
        // current target in place.
        if (newLightIntensity > maxLightIntensity)
            targetLightIntensity = newLightIntensity;

        if (newLightRange > maxLightRange)
            targetLightRange = newLightRange;

        currentIllumination = newIllumination;

        playerLight.intensity = newLightIntensity;
        playerLight.range = newLightRange;

        // Unlight and Flash pass -1, which fades from full glow to dark in about one second.
        speedInverse = 1 / lightChangeRate;

        if (networkView.isMine)
            networkUpdateScript.NetworkLightUpdate(newIllumination, newLightIntensity, newLightRange, lightChangeRate);
    }

    public float RetrievePlayerLightValues(string valueToRetrieve)
    {
        float returnValue;

        switch (valueToRetrieve)
        {
            case "illumination":
                returnValue = currentIllumination;
                break;

            case "intensity":
                returnValue = playerLight.intensity;
                break;

            case "range":
                returnValue = playerLight.range;
                break;

            case "speed":
                // Returns the rate as given to SwitchLight or UpdateGlow by inverting it again;
                // unknown names return 0.
                returnValue = 1 / speedInverse;
                break;

            default:
                returnValue = 0;
                break;

        }

        return returnValue;
    }

    public void Unlight()
    {
        UpdateGlow(0, initialLightIntensity, initialLightRange, -1);
    }

    public IEnumerator Flash(float lightIntensity = 1, float lightRange = 10)
    {
        if (cloakWeaponScript.isCloaked == false)
        {
            // Sets full glow that fades over about one second, then, after one second, clears
            // hasStartedMoving on NetworkMovementUpdate.
            UpdateGlow(1, lightIntensity, lightRange, -1);

            yield return new WaitForSeconds(1f);

            GetComponent<NetworkMovementUpdate>().hasStartedMoving = false;
        }
    }

    void ResetMaxValues()
    {
        // Once the light has fallen below a raised target, the target drops back to the maximum,
        // so later glows use the normal limits.
        if (targetLightIntensity > maxLightIntensity && playerLight.intensity < targetLightIntensity)
            targetLightIntensity = maxLightIntensity;

        if (targetLightRange > maxLightRange && playerLight.range < targetLightRange)
            targetLightRange = maxLightRange;

    }
}
