using UnityEngine;
using System.Collections;

public class RailGunProjectileBehaviour : MonoBehaviour 
{

    public Transform projectileExplosion;
    
    public Transform rightHandFirst;
    public Transform rightHandThird;

    //The camera of the character that shot this projectile
    public Transform playerCamera;

    public float expireTime = 2;

    LineRenderer railgunLaser;
    Light railgunLight;

	// Use this for initialization
	void Start ()
    {
        railgunLaser = GetComponent<LineRenderer>();
        railgunLaser.enabled = false;
        railgunLight = GetComponentInChildren<Light>();
        railgunLight.enabled = false;
    }

    //Sets the laser to go from the users gun to the destination of the raycast
    public void InitializeLaser(Vector3 targetPosition)
    {
        railgunLaser.enabled = true;
                
        //If its hier laser, start at the first person gun
        if (networkView.isMine)
        {
            railgunLaser.SetPosition(0, rightHandFirst.position);
        }
        //If its a laser for another user, do the gun on their third person hand show they look correct
        else
        {
            railgunLaser.SetPosition(0, rightHandThird.position);
        }

        //set the laser to hit the destination from the raycast
        railgunLaser.SetPosition(1, targetPosition);

        //Start the railgun particle explosion above the target
        projectileExplosion.position = targetPosition;
        projectileExplosion.rotation = playerCamera.transform.rotation;

        //sets the collider to trigger an enter for chars that hit explosion
        projectileExplosion.GetComponent<RailGunProjectileExplosion>().Explode();
        
        StartCoroutine(SelfDestroyAfterXSeconds());
    }

    IEnumerator SelfDestroyAfterXSeconds()
    {
        yield return new WaitForSeconds(expireTime);
        railgunLaser.enabled = false;
    }
}
