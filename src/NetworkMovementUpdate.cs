using UnityEngine;

//Sends down the position updates to all of the other users
public class NetworkMovementUpdate : MonoBehaviour {

    private Quaternion lastRotation;

    //Keeps track of when the player starts moving
    public bool hasStartedMoving = false;

    //The characters movement controller work in object
    Transform myTransform;
    CharMovementController movementControllerScript;
    CharGlowController glowControllerScript;
    CharAnimationController animationControllerScript;
    Light playerLight;
    SkinnedMeshRenderer playerSkin;
    CloakWeapon cloakScript;

    //The speed the lights come on and off (1/cloakDuration to have the same time the cloak lasts)
    float lightUpSpeed;
    float lightDownSpeed;
    bool playerCloaking;

    // Use this for initialization
    void Start ()
    {
        myTransform = transform;

        movementControllerScript = GetComponent<CharMovementController>();

        //Gets the script to update the glow when any of the lights change
        glowControllerScript = GetComponent<CharGlowController>();

        cloakScript = GetComponent<CloakWeapon>();

        //Get the mouse input script to change animations
        animationControllerScript = GetComponent<CharAnimationController>();

        hasStartedMoving = false;

        lightUpSpeed = GameVariables.lightUpSpeed;
        lightDownSpeed = -1 * GameVariables.lightDownSpeed;
        playerCloaking = false;
    }

    void FixedUpdate()
    {
        if (cloakScript.isCloaked && !playerCloaking)
        {
            playerCloaking = true;
            networkView.RPC("TurnOff", RPCMode.Others);
        }

        if (!cloakScript.isCloaked && playerCloaking)
        {
            playerCloaking = false;
            hasStartedMoving = false;
        }

        //Only needs to be sent by the user, so if this object is the ones the character is controlling
        if (networkView.isMine)
        {
            //If the user is moving, send the movement to all other users
            if (movementControllerScript.isMoving)
            {
                networkView.RPC("UpdateMovement", RPCMode.Others, myTransform.position, myTransform.rotation);

                //If this is the first movement made, also make the glow go on (this way if they move again no call is made)
                if (!hasStartedMoving)
                {
                    hasStartedMoving = true;

                    if (!playerCloaking)
                    {
                        //Have the character on the current client let on
                        glowControllerScript.SwitchLight(lightUpSpeed);

                        //Have character on other clients let on
                        networkView.RPC("ChangeLight", RPCMode.Others, lightUpSpeed);
                    }
                }
            }
            //Otherwise if the user had started moving but wanted to stop then turn off the glow for that character
            else if (hasStartedMoving)
            {
                hasStartedMoving = false;

                if (!playerCloaking)
                {
                    //Have the character on the current client let off
                    glowControllerScript.SwitchLight(lightDownSpeed);

                    //Have character on other clients let off
                    networkView.RPC("ChangeLight", RPCMode.Others, lightDownSpeed);

                    //Sets the animation to idle version
                    animationControllerScript.Move(0, 0);
                }
            }

            //If the camera has turned by a 0.1f threshold, have the rotation of that character updated
            if (Quaternion.Angle(myTransform.rotation, lastRotation) >= 0.1f)
            {
                lastRotation = myTransform.rotation;
                networkView.RPC("UpdateMovement", RPCMode.Others, myTransform.position, myTransform.rotation);
            }

            //If the player is jumping, send the moving for that character
            if (movementControllerScript.isJumping)
            {
                networkView.RPC("UpdateMovement", RPCMode.Others, myTransform.position, myTransform.rotation);
            }
        }
    }

    //This function is used to setup a level efficiently
    public void UpdateOnConnect()
    {
        networkView.RPC("UpdateMovement", RPCMode.Others, myTransform.position, myTransform.rotation);

        //Update the local glow on the new connecting client's side
        float currentIllumination = glowControllerScript.RetrievePlayerLightValues("illumination");
        float currentIntensity = glowControllerScript.RetrievePlayerLightValues("intensity");
        float currentRange = glowControllerScript.RetrievePlayerLightValues("range");
        float currentSpeed = glowControllerScript.RetrievePlayerLightValues("speed");

        //Update the glow of every player object on the new connecting client's side
        //  that the server initializes.
        networkView.RPC("UpdateLightParameters", RPCMode.Others, currentIllumination,
                                                currentIntensity, currentRange, currentSpeed);
    }

    //This funciton is called to update the light of the player
    public void NetworkLightUpdate(float newIllumination, float newLightIntensity, float newLightRange, float lightChangeRate)
    {
        networkView.RPC("UpdateLightParameters", RPCMode.Others, newIllumination, newLightIntensity, newLightRange, lightChangeRate);
    }

    //Updates the position and rotation of the character this client is supposed to be controlling
    [RPC]
    void UpdateMovement(Vector3 newPosition, Quaternion newRotation)
    {
        transform.position = newPosition;
        transform.rotation = newRotation;
    }

    //Updates the light of all the characters
    [RPC]
    void UpdateLightParameters(float currentIllumination, float currentIntensity, float currentRange, float currentSpeed)
    {
        glowControllerScript = GetComponent<CharGlowController>();
        glowControllerScript.UpdateGlow(currentIllumination, currentIntensity, currentRange, currentSpeed);
    }

    //Update the lights on any of the characters to turn on/off
    [RPC]
    void ChangeLight(float lightChangeRate)
    {
        glowControllerScript.SwitchLight(lightChangeRate);
    }

    [RPC]
    void TurnOff()
    {
        glowControllerScript.Unlight();
    }
}
