/*
 * Drives a player's two Animators: the child Animator named "Character" animates the body, and any
 * other child Animator animates the arms. The public methods set animator parameters for moving,
 * jumping, crouching, aiming, shooting and playback speed. Move, Shoot and AnimationSpeed also
 * send RPCs to other peers, whose handlers replay the change there. Each FixedUpdate clears
 * one-shot bools once their state is reached and shifts the arms pivot while aiming or firing.
 * Each Update eases the head look-at weight up toward 1.
 */
using UnityEngine;

public class CharAnimationController : MonoBehaviour
{
    public Transform lookAtPosition;
    public Transform armsPivot;
    Animator playerAnimator;
    AnimatorStateInfo currentStateBaseLayer;
    AnimatorStateInfo currentStateShootLayer;
    Animator playerArmAnimator;
    AnimatorStateInfo currentStateArmBaseLayer;
    Vector3 lastPosition;
    float lookWeight;
    public float lookSmoother = 3.0f;
    
    void Start () 
	{
        // Every child Animator not named "Character" is stored as the arm animator, so if there
        // are more than two, the last one found is kept.
        Animator[] animators = GetComponentsInChildren<Animator>();

        foreach (Animator a in animators)
        {
            if (a.name == "Character")
            {
                playerAnimator = a;
            }
            else
                playerArmAnimator = a;

        }

        // The second layer is given full weight only when the body has exactly two layers;
        // FixedUpdate reads layer 1 under the same check.
        if(playerAnimator.layerCount == 2)
            playerAnimator.SetLayerWeight(1, 1.0f);
	}

    void Update()
    {
        HeadLookAt();
    }

    void FixedUpdate()
    {
        currentStateBaseLayer = playerAnimator.GetCurrentAnimatorStateInfo(0);

        if(playerAnimator.layerCount == 2)
            currentStateShootLayer = playerAnimator.GetCurrentAnimatorStateInfo(1);
        
        currentStateArmBaseLayer = playerArmAnimator.GetCurrentAnimatorStateInfo(0);

        // Jump and Shoot act as one-shot flags. The public methods set them true, and they are
        // reset here once the animator is in the matching state, so the clip plays once instead of
        // re-entering.
        if (currentStateBaseLayer.nameHash == Animator.StringToHash("Base Layer.Jump"))
        {
            playerAnimator.SetBool("Jump", false);
        }

        // When the body has no second layer, currentStateShootLayer keeps its default value, so
        // this check cannot match.
        if (currentStateShootLayer.nameHash == Animator.StringToHash("Shoot.Shoot"))
        {
            playerAnimator.SetBool("Shoot", false);
        }

        if (currentStateArmBaseLayer.nameHash == Animator.StringToHash("Base Layer.Arm_fire"))
        {
            playerArmAnimator.SetBool("Shoot", false);
        }

        // Both the aiming run and the fire state lower the arms pivot by 0.2 units; every other
        // arm state puts it back at the origin.
        if (currentStateArmBaseLayer.nameHash == Animator.StringToHash("Base Layer.Arm_run_aim"))
        {
            armsPivot.transform.localPosition = new Vector3(0.0f, -0.2f, 0.0f);
        }
        else if (currentStateArmBaseLayer.nameHash == Animator.StringToHash("Base Layer.Arm_fire")) 
        {
            armsPivot.transform.localPosition = new Vector3(0.0f, -0.2f, 0.0f);
        }
        else
            armsPivot.transform.localPosition = Vector3.zero;

    }

    void HeadLookAt()
    {
        playerAnimator.SetLookAtPosition(lookAtPosition.position);
        playerAnimator.SetLookAtWeight(lookWeight);

        // The weight starts at 0 and fades in. With lookSmoother 3 at 60 fps, each frame closes
        // 3/60 = 5% of the remaining gap to 1. The animator receives the weight from before this
        // step.
        lookWeight = Mathf.Lerp(lookWeight, 1.0f, Time.deltaTime * lookSmoother);
    }

    public void Move(float horizontalAxis, float verticalAxis)
    {
        playerAnimator.SetFloat("Horizontal Axis", horizontalAxis);
        playerAnimator.SetFloat("Vertical Axis", verticalAxis);

        // Only the owning peer sets the arm running value and broadcasts. On other peers
        // NetworkMove calls Move again, where isMine is false, so the call is not sent back out.
        if (networkView.isMine)
        {
            playerArmAnimator.SetFloat("Running", Mathf.Abs(verticalAxis));
            networkView.RPC("NetworkMove", RPCMode.Others, horizontalAxis, verticalAxis);
        }
    }

    public void Jump()
    {
        playerAnimator.SetBool("Jump", true);
    }

    public void Crouch(bool crouch)
    {
        playerAnimator.SetBool("Crouch", crouch);
    }

    public void Aim(bool isAiming)
    {
        playerArmAnimator.SetBool("Charged", isAiming);
    }

    public void Shoot()
    {
        playerArmAnimator.SetBool("Shoot", true);

        // On receiving peers, NetworkShoot sets the body animator's Shoot bool, not the arm
        // animator's.
        networkView.RPC("NetworkShoot", RPCMode.Others);
    }

    public void AnimationSpeed(float speed)
    {
        playerAnimator.speed = speed;
        playerArmAnimator.speed = speed;

        // The same guard keeps NetworkAnimationSpeed, which calls back into this method, from
        // re-broadcasting.
        if (networkView.isMine)
        {
            networkView.RPC("NetworkAnimationSpeed", RPCMode.Others, speed);
        }
    }

    [RPC]
    void NetworkMove(float horizontalAxis, float verticalAxis)
    {
        Move(horizontalAxis, verticalAxis);
    }

    [RPC]
    void NetworkShoot()
    {
        playerAnimator.SetBool("Shoot", true);
    }

    [RPC]
    void NetworkAnimationSpeed(float speed)
    {
        AnimationSpeed(speed);
    }

}
