using UnityEngine;

public class CharMovementController : MonoBehaviour {

    //The speed of this character
    public float speed;

    //the speed this character is set to when not slowed
    private float normalSpeed;

    //The height the character jumps
    float jumpHeight = 5f;

    //The rate at which the character can jump
    float jumpRate = 1f;
    float nextJump;
    
    //The value used to divide the speed by when brakes are shot
    float speedDivisor = 10f;

    //whether or not the character is slowed
    private bool slowedDownFromRailgunShot = false;

    //The rate at which the character is un-slowed
    float reAccelerationRate = 4f;

    //The speed when crouched
    private float crouchSpeed;

    //The speed while the character is slowed
    private float speedDuringSlowDown;

    //The rate at which the lights fade in on un-slow, 1f means no fade
    float lightUpRate = 1f;

    //Player camera transform used to crouch when called
    public Transform playerCamera;

    public CapsuleCollider playerCollider;

    //Tells an object whether or not this character is moving
    bool _isMoving = false;

    //Tells an object whether or not this character is jumping
    bool _isJumping = false;

    bool _isCrouching = false;

    //Raycast to tell if character is jumping into a wall
    RaycastHit hit;

    //for the jump and crouch animators
    CharGlowController glowControllerScript;
    CharAnimationController animationControllerScript;
    CharSoundController soundControllerScript;

    public bool isMoving
    {
        get { return _isMoving; }
        set { _isMoving = value; }
    }

    public bool isJumping
    {
        get { return _isJumping; }
        set { _isJumping = value; }
    }


    // Use this for initialization
    void Start()
    {
        glowControllerScript = gameObject.GetComponentInChildren<CharGlowController>();
        animationControllerScript = GetComponent<CharAnimationController>();
        soundControllerScript = GetComponent<CharSoundController>();

        normalSpeed = GameVariables.normalSpeed;
        speedDivisor = GameVariables.speedDivisor;
        crouchSpeed = GameVariables.crouchSpeed;
        speed = normalSpeed;
        reAccelerationRate = GameVariables.reaccelerationRate;
        _isMoving = false;
        _isJumping = false;
        _isCrouching = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isCrouching)
        {
            playerCamera.localPosition = Vector3.MoveTowards(playerCamera.localPosition, new Vector3(0, 0.3f, 0), 0.05f);
        }
        else
        {
            playerCamera.localPosition = Vector3.MoveTowards(playerCamera.localPosition, new Vector3(0, 1, 0), 0.05f);
        }

        //this is here so that the character can still move while jumping, but keeps him from continuously jumping
        if (_isJumping)
        {
            _isMoving = true;
            if (Time.time > nextJump)
            {
                _isJumping = false;
            }
        }
    }

    void FixedUpdate()
    {
        if (Screen.lockCursor)
        {
            //This updates the players speed when they shoot and have brakes active
            if (slowedDownFromRailgunShot)
            {
                //Re-Accelerate the player
                speedDuringSlowDown += ((normalSpeed - (normalSpeed / speedDivisor)) * (Time.deltaTime / reAccelerationRate));

                //Re-Accelerate the lights
                lightUpRate += ((1 - (1 / speedDivisor)) * (Time.deltaTime / reAccelerationRate));

                //If the player is crouched, make sure they don't accelerate past the crouch speed
                if (_isCrouching)
                {
                    if (speedDuringSlowDown > crouchSpeed)
                    {
                        speed = crouchSpeed;

                        //Change the animation speed to reacclerate
                        animationControllerScript.AnimationSpeed(crouchSpeed / normalSpeed);
                    }
                    else
                    {
                        speed = speedDuringSlowDown;
                    }
                }
                //If they aren't crouched just reaccelerate them
                else
                {
                    speed = speedDuringSlowDown;

                    //Change the animation speed to reacclerate
                    animationControllerScript.AnimationSpeed(1 / speedDivisor * 5);
                }

                //If they have fully re-accelerate back to their original speed (and they aren't crouched)
                if (speedDuringSlowDown > normalSpeed && !_isCrouching)
                {
                    speed = normalSpeed;
                    lightUpRate = 1;
                    slowedDownFromRailgunShot = false;

                    //Make the animation play at the normal rate
                    animationControllerScript.AnimationSpeed(1);
                }
            }
        }
        else
        {
            _isMoving = false;
        }
    }

    //Moves the character
    public void Move(float xMovement, float zMovement)
    {
        transform.Translate(new Vector3(xMovement, 0, zMovement) * speed * Time.deltaTime);

        //If they aren't moving, make sure the animation stops and they then are not moving
        if (xMovement == 0 & zMovement == 0)
        {
            _isMoving = false;
            animationControllerScript.Move(0, 0);
        }
        //Otherwise, let the animation know to move
        else
        {
            _isMoving = true;
            animationControllerScript.Move(xMovement, zMovement);
        }
    }

    //Makes the character jump over the bridge
    public void Jump()
    {
        //Network this function for all the clients
        if (networkView.isMine)
        {
            networkView.RPC("NetworkJump", RPCMode.Others);
        }

        if (_isCrouching)
        {
            Crouch();
        }
        else
        {
            //Allows the player to still move while airboarne
            if (!_isJumping)
            {
                _isJumping = true;

                //Make the player go up and let the animation know to play
                transform.rigidbody.AddForce(Vector3.up * jumpHeight, ForceMode.Impulse);

                //Set the next jump so the player still can't continously jump
                nextJump = Time.time + jumpRate;

                //If the player isn't moving, he should flash backwards when jumping (Cool looking effect only)
                if (!_isMoving)
                {
                    StartCoroutine(glowControllerScript.Flash(0.5f, 5));
                }

                //Play the jump and land animation
                animationControllerScript.Jump();

                soundControllerScript.OnJump.Play();
            }
        }
    }

    //Makes the character crouch
    public void Crouch()
    {
        //Network this function for all the clients
        if (networkView.isMine)
        {
            networkView.RPC("NetworkCrouch", RPCMode.Others);
        }

        _isCrouching = !_isCrouching;

        //If the player is crouching reduce the height of the collider so they can fit under more objects
        if (_isCrouching)
        {
            playerCollider.center = new Vector3(0.0f, 0.75f, 0.0f);
            playerCollider.height = 1.5f;
            speed = crouchSpeed;

            //Make sure the animation goes faster to match the speed change
            animationControllerScript.AnimationSpeed(crouchSpeed / normalSpeed);
        }
        //Otherwise make the collider the right size and not lower the speed if they are being slowed
        else
        {
            playerCollider.center = new Vector3(0.0f, 1f, 0.0f);
            playerCollider.height = 2;
            if (!slowedDownFromRailgunShot)
            {
                speed = normalSpeed;
            }

            //Make the animation play at the normal rate again
            animationControllerScript.AnimationSpeed(1);
        }

        animationControllerScript.Crouch(_isCrouching);
    }

    //This is called when the player shoots the railgun and puts on their brakes
    public void ShootBrake()
    {
        speedDuringSlowDown = normalSpeed / speedDivisor;
        lightUpRate = 1 / speedDivisor;
        slowedDownFromRailgunShot = true;

        //Slow the animation until the speed goes back to normal
        animationControllerScript.AnimationSpeed(1 / speedDivisor * 5);
    }

    public void SpeedBoost(float ratio)
    {
        if (ratio == 0)
        {
            speed = normalSpeed;

            //Change the animation speed to match new speed
            animationControllerScript.AnimationSpeed(1);
        }
        else
        {
            speed += speed * ratio;

            animationControllerScript.AnimationSpeed(1 + ratio);
        }
    }

    //Network just the jump function
    [RPC]
    void NetworkJump()
    {
        Jump();        
    }

    //Network just the crouch function
    [RPC]
    void NetworkCrouch()
    {
        Crouch();
    }
}
