using UnityEngine;

public class RailGunProjectileExplosion : MonoBehaviour {

    //The min and max light intensity changes while the explosion is going off
    public float minLightIntensity = 0;
    public float maxLightIntensity = 1;

    //The min and max light range change while the explosion is going off
    public float minLightRange = 5;
    public float maxLightRange = 50;

    //The speed the earlier two changes happen at
    public float lightChangeSpeed = 0.1f;

    Light projectileLight;
    ParticleSystem projectileParticle;
    float t;
    bool playParticle;

	// Use this for initialization
	void Start () {
        projectileLight = GetComponentInChildren<Light>();
        projectileParticle = GetComponent<ParticleSystem>();

        t = 0;

        projectileLight.intensity = maxLightIntensity;
        projectileLight.range = minLightRange;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (playParticle)
        {
            if (projectileParticle.isStopped)
            {
                playParticle = false;
                projectileLight.enabled = false;
            }

            t += lightChangeSpeed;

            projectileLight.intensity = Mathf.Lerp(minLightIntensity, maxLightIntensity, 1 - t);
            projectileLight.range = Mathf.Lerp(minLightRange, maxLightRange, t);
        }
	}

    //Used so that players can position the explosion before setting off the particle
    public void Explode()
    {
        projectileParticle.Play();
        projectileLight.enabled = true;
        GetComponent<AudioSource>().Play();

        t = 0;
        playParticle = true;
    }
}
