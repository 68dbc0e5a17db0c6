/*
 * Drives an explosion flash: Explode starts the particle system, switches the light on and resets
 * t, then each frame the light dims while its range grows until the particles stop.
 */
using UnityEngine;

public class RailGunProjectileExplosionForAnimation : MonoBehaviour 
{
    public float maxLightIntensity = 1f;
    public float minLightIntensity;

    public float minLightRange = 5f;
    public float maxLightRange = 50f;

    public float lightChangeSpeed = 0.1f;

    private Light projectileLight;
    private ParticleSystem projectileParticle;

    private float t;

    private bool playParticle;

    

	// Use this for initialization
	void Start () 
    {
        projectileLight = GetComponentInChildren<Light>();
        projectileParticle = GetComponent<ParticleSystem>();

        t = 0f;

        projectileLight.intensity = maxLightIntensity;
        projectileLight.range = minLightRange;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    if(playParticle)
        {
            // The light is switched off once the particles stop, but the lerp below still runs in
            // this same frame.
            if (projectileParticle.isStopped)
            {
                playParticle = false;
                projectileLight.enabled = false;
            }

            // t grows per frame, not per second; with the default 0.1 it reaches 1 after ten
            // frames, and since Lerp clamps, intensity then stays at the minimum and range at the
            // maximum.
            t += lightChangeSpeed;

            projectileLight.intensity = Mathf.Lerp(minLightIntensity, maxLightIntensity, (1f - t));
            projectileLight.range = Mathf.Lerp(minLightRange, maxLightRange, t);
        }


        
	}

    public void Explode()
    {
        projectileParticle.Play();
        projectileLight.enabled = true;
        t = 0f;
        playParticle = true;
    }


}
