/*
 * Runs a scripted intro scene. It sets the starting glow values and plays the theme, then on a
 * timed schedule brightens the ambient light, runs character two forward and brings character one
 * in to shoot it. Character two is replaced by a dying prefab, the logo glows up while the dying
 * material fades, and then the ambient light and logo fade down before level 1 loads. The
 * coroutines share the illumination fields and timers, and each loop measures its duration against
 * Time.time.
 */
using UnityEngine;
using System.Collections;

public class VideoManagerForAnimation : MonoBehaviour 
{
    public GameObject GlowLogo;
    private MeshRenderer GlowSkin;
    private float GlowIllumination;

    public GameObject CharacterOne;
    private Light CharacterOneLight;
    private SkinnedMeshRenderer CharacterOneSkin;
    private float CharacterOneIllumination;

    public GameObject CharacterTwo;
    private Light CharacterTwoLight;
    private SkinnedMeshRenderer CharacterTwoSkin;
    private float CharacterTwoIllumination;

    public GameObject AmbientLight;

    public GameObject DyingCharacter;

    public Material DyingCharMaterial;

    private float CharMoveSpeed;
    private float CharOneRunTimer;
    private float CharTwoRunTimer;
    private float CameraTimer;
    private float LightTimer;

    private float DyingCharIllumination;

    private bool startAnim;

    private AudioSource GlowIntroTheme;

    public Transform projectile;
	
	// Use this for initialization
	IEnumerator Start () 
    {
        // The cursor stays locked for the whole intro; Escape in Update quits the application.
        Screen.lockCursor = true;


        GlowIntroTheme = gameObject.GetComponent<AudioSource>();

        CharMoveSpeed = 5f;


        DyingCharIllumination = 1f;

        // This Material is set directly rather than through a renderer's material, so its value
        // starts at 1 here and is set back to 1 in AmbientLightDown before the level loads.
        DyingCharMaterial.SetFloat("_Illum", DyingCharIllumination);


        GlowSkin = GlowLogo.GetComponent<MeshRenderer>();
        GlowIllumination = 0f;
        // Renderer.material gives this renderer its own material instance, so setting _Illum to
        // zero changes only the logo.
        GlowSkin.material.SetFloat("_Illum", GlowIllumination);

        CharacterOneLight = CharacterOne.GetComponentInChildren<Light>();
        CharacterOneSkin = CharacterOne.GetComponentInChildren<SkinnedMeshRenderer>();
        CharacterOneIllumination = 0f;
        CharacterOneSkin.material.SetFloat("_Illum", CharacterOneIllumination);

        CharacterTwoLight = CharacterTwo.GetComponentInChildren<Light>();
        CharacterTwoSkin = CharacterTwo.GetComponentInChildren<SkinnedMeshRenderer>();
        CharacterTwoIllumination = 0f;
        CharacterTwoSkin.material.SetFloat("_Illum", CharacterTwoIllumination);

        GlowIntroTheme.Play();

        // Schedule: the ambient light starts rising at 1.1 s, character two runs and the camera
        // animation cross-fades in at 2.1 s, and character one runs at 3.1 s.
        yield return new WaitForSeconds(1.1f);
        StartCoroutine(AmbientLightUp());

        yield return new WaitForSeconds(1.0f);
        StartCoroutine(MoveCharTwo());
        animation.CrossFade("Anim Camera");

        yield return new WaitForSeconds(1.0f); 
        StartCoroutine(MoveCharOne());

        yield return null;
	}

    void Update()
    {
        if(Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    IEnumerator WaitForSpace()
    {
        while(!startAnim)
            {
                yield return null;
            }

        GlowIntroTheme.Play();
    }

    IEnumerator AmbientLightUp()
    {
        LightTimer = Time.time;
        // Adds 0.3 per second for one second, so the intensity rises by about 0.3 in total,
        // depending on frame timing.
        while (Time.time < LightTimer + 1f)
        {
            AmbientLight.light.intensity += 0.3f * Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator AmbientLightDown()
    {
        LightTimer = Time.time;
        while (Time.time < LightTimer + 1.0f)
        {
            AmbientLight.light.intensity -= 0.3f * Time.deltaTime;
            yield return null;
        }

        LightTimer = Time.time;
        while (Time.time < LightTimer + 2.5f)
        {
            // Over 2.5 s this removes 1.5 in total, matching the 1.5 added to the logo glow during
            // the two-second rise in MoveCharTwo.
            GlowIllumination -= 1.5f * (Time.deltaTime / 2.5f);
            GlowSkin.material.SetFloat("_Illum", GlowIllumination);
            yield return null;
        }
        // Expects an object named DeadCharacter to exist; GameObject.Find returns null otherwise,
        // and the next call throws.
        var charFragments = GameObject.Find("DeadCharacter").GetComponentsInChildren<MeshRenderer>();
        foreach (var mesh in charFragments)
        {
            mesh.enabled = false;
        }

        DyingCharMaterial.SetFloat("_Illum", 1f);

        // Loads the scene at build index 1, which ends the intro.
        Application.LoadLevel(1);
    }

    IEnumerator MoveCharOne()
    {
        
        // Moves at 5 * 0.5 = 2.5 units per second for 1.3 s, about 3.25 units, while glow and
        // light intensity each rise by 0.75 per second and range by 0.5 per second.
        CharacterOne.GetComponent<CharacterAnimatorForAnimation>().Run(true);
        CharOneRunTimer = Time.time;
        while (Time.time < CharOneRunTimer + 1.3f)
        {
            CharacterOne.transform.Translate(Vector3.forward * CharMoveSpeed * (Time.deltaTime / 2f));
            CharacterOneIllumination += 1.5f * (Time.deltaTime / 2f);
            CharacterOneSkin.material.SetFloat("_Illum", CharacterOneIllumination);
            CharacterOneLight.intensity += 1.5f * (Time.deltaTime / 2f);
            CharacterOneLight.range += 1f * (Time.deltaTime / 2f);
            yield return null;
        }


        CharacterOne.GetComponent<CharacterAnimatorForAnimation>().Run(false);
        CharacterOne.GetComponent<CharacterAnimatorForAnimation>().Shoot();

        // Character two still exists at this point: it started one second earlier and runs for 2.5
        // s against 1.3 s here, so it is destroyed about 0.2 s later.
        Vector3 ImpactPoint = CharacterTwo.transform.position;
        ImpactPoint.y = ImpactPoint.y + 1.5f;

        yield return new WaitForSeconds(0.12f);

        projectile.GetComponent<RailgunProjectilBehaviourForAnimation>().InitializeLaser(ImpactPoint);

        // A 0.2 s flare: intensity rises by 2.5 per second and range by 10 per second, adding
        // about 0.5 and 2 in total.
        CharOneRunTimer = Time.time;
        while (Time.time < CharOneRunTimer + 0.2f)
        {
            CharacterOneSkin.material.SetFloat("_Illum", CharacterOneIllumination);
            CharacterOneLight.intensity += 0.5f * (Time.deltaTime * 5f);
            CharacterOneLight.range += 2f * (Time.deltaTime * 5f);
            yield return null;
        }



        CharOneRunTimer = Time.time;
        while (Time.time < CharOneRunTimer + 4.5f)
        {
            // Fades over 4.5 s, removing a fixed 1.5 glow, 1.6 intensity and 9.06 range in total,
            // regardless of how much was added earlier.
            CharacterOneIllumination -= 1.5f * (Time.deltaTime / 4.5f);
            CharacterOneSkin.material.SetFloat("_Illum", CharacterOneIllumination);
            CharacterOneLight.intensity -= 1.6f * (Time.deltaTime / 4.5f);
            CharacterOneLight.range -= 9.06f * (Time.deltaTime / 4.5f);
            yield return null;
        }
    }

    IEnumerator MoveCharTwo()
    {
        CharacterTwo.GetComponent<CharacterAnimatorForAnimation>().Run(true);
        CharTwoRunTimer = Time.time;

        while (Time.time < CharTwoRunTimer + 2.5f)
        {
            // Runs at 5 / 1.5, about 3.33 units per second, for 2.5 s, covering about 8.3 units;
            // glow reaches about 1.5, and the light gains about 1.875 intensity and 1.25 range.
            CharacterTwo.transform.Translate(Vector3.forward * CharMoveSpeed * (Time.deltaTime / 1.5f));
            CharacterTwoIllumination += 1.5f * (Time.deltaTime / 2.5f);
            CharacterTwoSkin.material.SetFloat("_Illum", CharacterTwoIllumination);
            CharacterTwoLight.intensity += 1.5f * (Time.deltaTime / 2f);
            CharacterTwoLight.range += 1f * (Time.deltaTime / 2f);
            yield return null;
        }

        // Swaps the running character for the dying prefab at the same position and rotation;
        // CharacterTwo is destroyed here, so nothing may use it afterwards.
        Instantiate(DyingCharacter, CharacterTwo.transform.position, CharacterTwo.transform.rotation);

        Destroy(CharacterTwo);

        yield return new WaitForSeconds(1.5f);

        // Over 2 s the logo glow rises by 1.5 while the dying material's glow falls from 1 to
        // about 0.
        CameraTimer = Time.time;
        while (Time.time < CameraTimer + 2.0f)
        {
            GlowIllumination += 1.5f * (Time.deltaTime / 2f);
            GlowSkin.material.SetFloat("_Illum", GlowIllumination);
            DyingCharIllumination -= 1 * (Time.deltaTime / 2f);
            DyingCharMaterial.SetFloat("_Illum", DyingCharIllumination);

            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        // The fade-out starts about 4 s after character two is removed: a 1.5 s wait, the 2 s glow
        // and a 0.5 s wait.
        StartCoroutine(AmbientLightDown());
    }
}
