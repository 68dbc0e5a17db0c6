using UnityEngine;

public class CharacterAnimatorForAnimation : MonoBehaviour {

    private Animator playerAnimator;
    private AnimatorStateInfo currentStateBaseLayer;
    private AnimatorStateInfo currentStateShootLayer;
    private AnimatorStateInfo currentStateArmBaseLayer;

	// Use this for initialization
	void Start () {
        playerAnimator = GetComponent<Animator>();

        // The animation controller for the inner animation sequence is null so the index begins at 1
        if(playerAnimator.layerCount == 2)
        {
            playerAnimator.SetLayerWeight(1, 1.0f);
        }
	}
	
	void FixedUpdate () 
    {
        currentStateBaseLayer = playerAnimator.GetCurrentAnimatorStateInfo(0);

        if (playerAnimator.layerCount == 2)
        {
            currentStateShootLayer = playerAnimator.GetCurrentAnimatorStateInfo(1);

        }

        if(currentStateBaseLayer.nameHash == Animator.StringToHash("Base Layer.Jump"))
        {
            playerAnimator.SetBool("Jump", false);
        }
        if(currentStateShootLayer.nameHash == Animator.StringToHash("Shoot.Shoot"))
        {
            playerAnimator.SetBool("Shoot", false);
        }
	}
	
	/// <summary>
	/// Animation when character is running.  If character is not running, play idle animation
	/// </summary>

    public void Run(bool isRunning)
    {
        if (isRunning)
        {
            playerAnimator.SetFloat("Vertical Axis", 1f);
        }
        else
        {
            playerAnimator.SetFloat("Vertical Axis", 0f);
        }
    }

    public void Jump()
    {
        playerAnimator.SetBool("Jump", true);
    }

    public void Shoot()
    {
        playerAnimator.SetBool("Shoot", true);
    }
}
