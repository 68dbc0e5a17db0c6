/*
 * Shows a railgun beam as a two-point line from the first-person right hand to a target, moves an
 * explosion to the target, and hides the line after expireTime seconds.
 */
using UnityEngine;
using System.Collections;

public class RailgunProjectilBehaviourForAnimation : MonoBehaviour 
{

    public float expireTime = 2f;

    public Transform projectileExplosion;
    public Transform rightHandFirst;
    public Transform rightHandThird;
    private LineRenderer railgunLaser;
    public Camera mainCam;

	// Use this for initialization
	void Start () 
    {
        railgunLaser = GetComponent<LineRenderer>();
        railgunLaser.enabled = false;
	}
	
    public void InitializeLaser(Vector3 targetPosition)
    {
        railgunLaser.enabled = true;
        railgunLaser.SetPosition(0, rightHandFirst.position);
        railgunLaser.SetPosition(1, targetPosition);
        projectileExplosion.position = targetPosition;
        // The explosion is turned to match the camera's rotation.
        projectileExplosion.rotation = mainCam.transform.rotation;
        projectileExplosion.GetComponent<RailGunProjectileExplosionForAnimation>().Explode();
        // Each call starts its own timer, so the timer from an earlier shot can hide a later beam
        // before its full expireTime.
        StartCoroutine(SelfDestroyAfterXSeconds());
    }

    IEnumerator SelfDestroyAfterXSeconds()
    {
        yield return new WaitForSeconds(expireTime);

        railgunLaser.enabled = false;
    }


}
