/*
 * Runs a keyboard-driven 3D slide presentation. The camera sits at one Transform per slide, and it
 * only draws the renderers under that slide's Transform. Arrow keys either snap the camera between
 * slides or crossfade a camera animation clip, and Space starts the scripted character animation
 * for the current slide. Most effects are coroutines that ramp a material's "_Illum" float and a
 * Light's intensity and range over time. The coroutines share slideCounter and the
 * animationIsPlaying flag, which blocks Space and arrow input while some of them run. Start caches
 * the character lights and skins and fades in the opening logos before any of that is used.
 */
using UnityEngine;
using System.Collections;

public class PrezCameraBehaviour : MonoBehaviour {

    /// <summary>
    /// Each entry is one slide: its pose is where the camera goes, and the renderers beneath it are
    /// shown while the slide is current. The index matches slideCounter.
    /// </summary>
    public Transform[] cameraPositions;
    public GameObject PresentationSlides;
    public GameObject GlowLogo;
    public GameObject FenverioLogo;
    /// <summary>
    /// The clip at index i is crossfaded when leaving slide i in animated mode, so right arrow only
    /// acts there while slideCounter &lt; transitionAnimations.Length.
    /// </summary>
    public AnimationClip[] transitionAnimations;
    /// <summary>
    /// Toggled by Tab; when true, right arrow snaps the camera to the next slide and sets lights
    /// instantly instead of playing a clip.
    /// </summary>
    private bool skipAnimations;
    /// <summary>
    /// Current slide index into cameraPositions and transitionAnimations, compared against the
    /// slide numbers below to trigger per-slide effects.
    /// </summary>
    public int slideCounter = 0;

    /// <summary>
    /// Scratch array, overwritten on every EnableDisableMeshRenderers call.
    /// </summary>
    private MeshRenderer[] prezMeshes;
    /// <summary>
    /// Filled in Start with every skinned renderer under PresentationSlides, then overwritten by
    /// each EnableDisableSkinnedMeshRenderers call.
    /// </summary>
    private SkinnedMeshRenderer[] allCharMeshes;

    /// <summary>
    /// Slide indices that trigger lighting or animation when slideCounter reaches them; StartAnim
    /// matches its own literal indices 7, 8, 10 and 12 separately.
    /// </summary>
    private int AvatarSlide = 17;
    private int UniversGraphiqueSlide = 14;
    private int prototypeSlide = 11;
    private int MerciSlide = 21;
    public int EquipeSlide = 1;
    private int pitchSlide = 4;

    /// <summary>
    /// Blocks Space, left and right input while set; each coroutine that sets it clears it again at
    /// its own end.
    /// </summary>
    private bool animationIsPlaying = false;
    /// <summary>
    /// World units per second used by Translate in the character run animations.
    /// </summary>
    private float CharMoveSpeed = 5;
    public GameObject DyingCharacter;

    /// <summary>
    /// Time.time at which FadeOutRailGunAnimationChars started its 3 second loop.
    /// </summary>
    private float FadeOutTimer = 0;
    /// <summary>
    /// Shared by GlowLightUp and GlowLightDown, so the fade-down starts from the value the fade-up
    /// reached (about 1).
    /// </summary>
    private float GlowLogoIllumination = 0;

    public GameObject Character_Illum;
    /// <summary>
    /// Cached in Start from the character's children; used by IlluminationAnim.
    /// </summary>
    private Light Character_IllumLight;
    private SkinnedMeshRenderer Character_IllumSkin;
    private float Character_IllumRunTimer = 0;
    private float Character_IllumIllumination = 0;

    public Transform Character_RailGunOneProjectile;
    public GameObject Character_RailGunOne;
    /// <summary>
    /// Recorded when MoveRailGunCharOne starts and restored by ResetRailgunAnimChars.
    /// </summary>
    private Vector3 Character_RailGunOneStartposition;
    private Light Character_RailGunOneLight;
    private SkinnedMeshRenderer Character_RailGunOneSkin;
    private float Character_RailGunOneRunTimer = 0;
    private float Character_RailGunOneIllumination = 0;

    public GameObject Character_RailGunTwo;
    private Vector3 Character_RailGunTwoStartposition;
    private Light Character_RailGunTwoLight;
    private SkinnedMeshRenderer Character_RailGunTwoSkin;
    private float Character_RailGunTwoRunTimer = 0;
    private float Character_RailGunTwoIllumination = 0;

    public GameObject Character_Cloak;
    private Light Character_CloakLight;
    private SkinnedMeshRenderer Character_CloakSkin;
    private float Character_CloakRunTimer = 0;
    private float Character_CloakIllumination = 0;

    public GameObject AvatarCharacter;
    private float AvatarCharacterSkinIllum = 0;

    /// <summary>
    /// Ambiance and Cloak are the first and second AudioSource components on this GameObject, in
    /// component order.
    /// </summary>
    private AudioSource Ambiance;
    private AudioSource Cloak;
    private AudioSource[] audioSources;

    public GameObject EnergyBar;

    public Light universGraphiqueLight;
    public Light prototypeLight;
    public GameObject Merci;

    public GameObject CharacterEquipe;

    public GameObject Runner;
    public GameObject ShooterOne;
    public GameObject ShooterOneTarget;
    public GameObject ShooterTwo;
    public GameObject ShooterTwoTarget;
    public GameObject ShooterThree;
    public GameObject ShooterThreeTarget;

    public GameObject universRunner;
    public GameObject Prototype;

    public AnimationClip glowToPrototype;

    /// <summary>
    /// When true, CheckInput clears it and starts StartAnimWithDelay, which sets it again near its
    /// end, chaining one slide after another.
    /// </summary>
    private bool autoPlay = false;
    /// <summary>
    /// Gates the prototype light fade-out in PlayCameraTransition and the scene load in StartAnim's
    /// slide 12 case.
    /// </summary>
    private bool loadPrototype = false;

    //called when the script is initialized
    IEnumerator Start() 
    {
        // Locks the mouse cursor for the whole presentation.
        Screen.lockCursor = true;

        skipAnimations = false;
        // Lights and "_Illum" values start at 0 so the later coroutines can ramp them up from
        // dark.
        CharacterEquipe.GetComponentInChildren<Light>().intensity = 0;
        CharacterEquipe.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);

        //Param Anim de Pitch
        Runner.GetComponentInChildren<Light>().intensity = 0;
        Runner.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
        ShooterOne.GetComponentInChildren<Light>().intensity = 0;
        ShooterOne.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
        ShooterTwo.GetComponentInChildren<Light>().intensity = 0;
        ShooterTwo.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
        ShooterThree.GetComponentInChildren<Light>().intensity = 0;
        ShooterThree.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);

        //Param Anim Univers Graph
        universRunner.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
        prototypeLight.intensity = 0;

        //Param lumière Univers Graph
        universGraphiqueLight.intensity = 0;

        this.EnergyBar.GetComponent<GUITexture>().enabled = false;

        //Sons
        audioSources = GetComponents<AudioSource>();
        Ambiance = audioSources[0];
        Cloak = audioSources[1];
        Ambiance.Play();

        //render allMeshes
        MeshRenderer[] allMeshes = PresentationSlides.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in allMeshes)
        {
            mesh.enabled = false;
        }

        // Turned back on right after the blanket disable so the logo stays shown even if it sits
        // under PresentationSlides.
        GlowLogo.GetComponent<MeshRenderer>().enabled = true;

        allCharMeshes = PresentationSlides.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer charMesh in allCharMeshes)
        {
            charMesh.enabled = false;
        }

        //correct fenverio renderes issues
        GlowLogo.GetComponent<MeshRenderer>().enabled = true;
        // Fenverio meshes are shown but fully dark; CameraLightUp ramps their "_Illum" from 0.
        MeshRenderer[] FenverioLogoMeshes = FenverioLogo.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer fenverioMesh in FenverioLogoMeshes)
        {
            fenverioMesh.enabled = true;
            fenverioMesh.material.SetFloat("_Illum", 0);
        }


        //init animations
        CharMoveSpeed = 5.0f;

        // These cached lights and skins must be set before Space can start IlluminationAnim,
        // RailgunAnim or CloakAnim; all are assigned before Start's first yield.
        Character_IllumLight = Character_Illum.GetComponentInChildren<Light>();
        Character_IllumSkin = Character_Illum.GetComponentInChildren<SkinnedMeshRenderer>();
        Character_IllumIllumination = 0f;
        Character_IllumSkin.material.SetFloat("_Illum", Character_IllumIllumination);

        Character_RailGunOneLight = Character_RailGunOne.GetComponentInChildren<Light>();
        Character_RailGunOneSkin = Character_RailGunOne.GetComponentInChildren<SkinnedMeshRenderer>();
        Character_RailGunOneIllumination = 0;
        Character_RailGunOneSkin.material.SetFloat("_Illum", Character_RailGunOneIllumination);

        Character_RailGunTwoLight = Character_RailGunTwo.GetComponentInChildren<Light>();
        Character_RailGunTwoSkin = Character_RailGunTwo.GetComponentInChildren<SkinnedMeshRenderer>();
        Character_RailGunTwoIllumination = 0;
        Character_RailGunTwoSkin.material.SetFloat("_Illum", Character_RailGunTwoIllumination);

        Character_CloakLight = Character_Cloak.GetComponentInChildren<Light>();
        Character_CloakSkin = Character_Cloak.GetComponentInChildren<SkinnedMeshRenderer>();
        Character_CloakIllumination = 0f;
        Character_CloakSkin.material.SetFloat("_Illum", Character_CloakIllumination);

        //reset camera light
        this.gameObject.GetComponentInChildren<Light>().light.intensity = 0.0f;

        //reset Glow light
        GlowLogo.GetComponent<MeshRenderer>().material.SetFloat("_Illum", 0f);

        //reset Avatar light
        AvatarCharacter.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0);

        //lightUp glow logo
        yield return StartCoroutine(GlowLightUp());

        yield return StartCoroutine(CameraLightUp());



        // Needs a scene object named "SkipToProtoypeSlide" with SkipToProtoypeScript. When its
        // flag is set, the presentation jumps to slide 12, shows it, hides slide 11 a second
        // later, plays "Glow_to_Prototype" and fades the glow logo out.
        if (GameObject.Find("SkipToProtoypeSlide").GetComponent<SkipToProtoypeScript>().skipToPrototype == true)
        {
            slideCounter = 12;
            // The prototype character starts dark on this path.
            GameObject.Find("PrototypeChar").GetComponent<MeshRenderer>().material.SetFloat("_Illum", 0f);
            yield return new WaitForSeconds(1.0f);
            EnableDisableMeshRenderers(slideCounter, true);
            EnableDisableSkinnedMeshRenderers(slideCounter, true);
            StartCoroutine(DelayToTurnOffRenderer());

            animation.CrossFade("Glow_to_Prototype");
            yield return new WaitForSeconds(1.0f);

            StartCoroutine(GlowLightDown());
        } 
    }

    void OnGUI()
    {

    }

    /**
     * Coroutine to light up the glow logo.
     */
    IEnumerator GlowLightUp()
    {
        // Adds deltaTime/2 per frame for 2 seconds, so illumination climbs by about 1. At 60 fps
        // each frame adds about 0.0083, and 120 frames give about 1.0.
        float GlowLightTimer = Time.time;
        MeshRenderer GlowLogoSkin = GlowLogo.GetComponent<MeshRenderer>();

        while (Time.time < GlowLightTimer + 2.0f)
        {
            GlowLogoIllumination += 1.0f * (Time.deltaTime / 2.0f);
            GlowLogoSkin.material.SetFloat("_Illum", GlowLogoIllumination);
            yield return null;
        }
    }

    /**
     * Coroutine to light down the glow logo.
     */
    IEnumerator GlowLightDown()
    {
        // Mirror of GlowLightUp: subtracts about 1 over 2 seconds from the shared
        // GlowLogoIllumination and drives the Fenverio meshes with the same value.
        float GlowLightTimer = Time.time;
        MeshRenderer GlowLogoSkin = GlowLogo.GetComponent<MeshRenderer>();
        MeshRenderer[] FenverioLogoMeshes = FenverioLogo.GetComponentsInChildren<MeshRenderer>();

        while (Time.time < GlowLightTimer + 2.0f)
        {
            GlowLogoIllumination -= 1.0f * (Time.deltaTime / 2.0f);
            GlowLogoSkin.material.SetFloat("_Illum", GlowLogoIllumination);
            foreach (MeshRenderer fenverioMesh in FenverioLogoMeshes)
            {
                fenverioMesh.material.SetFloat("_Illum", GlowLogoIllumination);
            }
            yield return null;
        }
        // Once dark, slide 0's renderers are hidden; this runs from the skip path after the camera
        // has left slide 0.
        EnableDisableMeshRenderers(0, false);
        EnableDisableSkinnedMeshRenderers(0, false);
    }

    /**
     * Coroutine to light up the camera light.
     */
    IEnumerator CameraLightUp()
    {
        // Over 1 second the camera light rises at 0.6 per second to about 0.6, and the Fenverio
        // "_Illum" rises from 0 to about 1.
        float cameraLightTimer = Time.time;
        Light cameraLight = this.gameObject.GetComponentInChildren<Light>();
        cameraLight.light.intensity = 0;

        MeshRenderer[] FenverioLogoMeshes = FenverioLogo.GetComponentsInChildren<MeshRenderer>();
        float fenverioIllum = 0;

        while (Time.time < cameraLightTimer + 1.0f)
        {
            cameraLight.light.intensity += 0.6f * Time.deltaTime;
            fenverioIllum += 1.0f * Time.deltaTime;
            foreach(MeshRenderer fenverioMesh in FenverioLogoMeshes){
                fenverioMesh.material.SetFloat("_Illum", fenverioIllum);
            }
            yield return null;
        }
    }

    /**
     * called when the script is updated//called each frame
     */
    void Update() 
    {
        // All presentation control is driven from keyboard polling here each frame.
        CheckInput();
    }

    /**
     * Method to switch between press presses.
     */
    void CheckInput() 
    {
        // Application.Quit has no effect when running inside the editor.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if(Input.GetKeyDown(KeyCode.Tab))
        {
            skipAnimations = !skipAnimations;
        }

        // StartAnim only does something for the slides it has a case for; other slides ignore
        // Space.
        if (Input.GetKeyDown(KeyCode.Space) && !animationIsPlaying)
        {
            StartCoroutine(StartAnim(slideCounter));
        }

        // Hides the current slide and snaps the camera back to slide 0's pose with the glow logo
        // shown; lights changed by earlier slides are left as they are.
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            //reset rendered meshes
            EnableDisableMeshRenderers(slideCounter, false);
            EnableDisableSkinnedMeshRenderers(slideCounter, false);

            slideCounter = 0;

            transform.position = cameraPositions[slideCounter].position;
            transform.rotation = cameraPositions[slideCounter].rotation;
            GlowLogo.GetComponent<MeshRenderer>().enabled = true;
        }

        //move 1 slide to the right
        if (Input.GetKeyDown(KeyCode.RightArrow) && !animationIsPlaying)
        {
            // Snap mode: advance, clamp to the last camera position, set the per-slide lights
            // instantly, show the new slide, move the camera, then hide the previous slide.
            if (skipAnimations)
            {
                slideCounter++;
                // Clamping keeps the index valid; at the last slide, slideCounter - 1 is still the
                // slide before it, so the current slide stays visible.
                if (slideCounter > cameraPositions.Length - 1)
                {
                    slideCounter = cameraPositions.Length - 1;
                }

                // The Merci slide starts FadeOutMeshRenderer: the camera light fades at once over
                // 2 seconds, while the Merci mesh holds for 5 seconds and then fades "_Illum" from
                // 1 to 0 over 4 seconds.
                if (slideCounter == MerciSlide)
                {
                    StartCoroutine(FadeOutMeshRenderer(Merci.GetComponent<MeshRenderer>(), 4.0f, 1.0f, 5.0f));
                }
                if (slideCounter == AvatarSlide)
                {
                    AvatarCharacter.GetComponentInChildren<Light>().enabled = true;
                }
                // Stepping one past a lit slide switches that slide's light back off, so only the
                // current slide's character is lit.
                if (slideCounter == AvatarSlide + 1)
                {
                    AvatarCharacter.GetComponentInChildren<Light>().enabled = false;
                }
                if (slideCounter == UniversGraphiqueSlide)
                {
                    universGraphiqueLight.intensity = 1.0f;
                }
                if (slideCounter == UniversGraphiqueSlide + 1)
                {
                    universGraphiqueLight.intensity = 0;
                }
                if (slideCounter == EquipeSlide)
                {
                    CharacterEquipe.GetComponentInChildren<Light>().intensity = 0.8f;
                    CharacterEquipe.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0.8f);
                }
                if (slideCounter == EquipeSlide + 1)
                {
                    CharacterEquipe.GetComponentInChildren<Light>().intensity = 0;
                    CharacterEquipe.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
                }
                EnableDisableMeshRenderers(slideCounter, true);
                EnableDisableSkinnedMeshRenderers(slideCounter, true);

                transform.position = cameraPositions[slideCounter].position;
                transform.rotation = cameraPositions[slideCounter].rotation;

                EnableDisableMeshRenderers(slideCounter - 1, false);
                EnableDisableSkinnedMeshRenderers(slideCounter - 1, false);
            }
            else if (slideCounter < transitionAnimations.Length) 
            {
                //play the correct animation clip on the animated camera
                PlayCameraTransition();
            }
        }
        //move 1 slide to the left
        else if (Input.GetKeyDown(KeyCode.LeftArrow) && !animationIsPlaying)
        {
            // Going back always snaps the camera (no clip) and clamps at 0; at slide 0 this
            // re-shows slide 0 and hides slide 1.
            slideCounter--;
            if (slideCounter < 0) slideCounter = 0;

            if (slideCounter == EquipeSlide)
            {
                // Stepping back onto the Equipe slide uses 0.7, while stepping forward onto it in
                // snap mode uses 0.8.
                CharacterEquipe.GetComponentInChildren<Light>().intensity = 0.7f;
                CharacterEquipe.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0.7f);
            }
            if (slideCounter == EquipeSlide - 1)
            {
                CharacterEquipe.GetComponentInChildren<Light>().intensity = 0;
                CharacterEquipe.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
            }
            if (slideCounter == AvatarSlide)
            {
                AvatarCharacter.GetComponentInChildren<Light>().enabled = true;
            }
            if (slideCounter == AvatarSlide - 1)
            {
                AvatarCharacter.GetComponentInChildren<Light>().enabled = false;
            }
            if (slideCounter == UniversGraphiqueSlide)
            {
                universGraphiqueLight.intensity = 1.0f;
            }
            if (slideCounter == UniversGraphiqueSlide - 1)
            {
                universGraphiqueLight.intensity = 0;
            }
            // Reaching the slide before Merci restores the camera light to the 0.606 that
            // CameraLightDown starts from, and relights Merci, undoing the Merci fade.
            if (slideCounter == MerciSlide - 1)
            {
                this.gameObject.GetComponentInChildren<Light>().light.intensity = 0.606f;
                Merci.GetComponent<MeshRenderer>().material.SetFloat("_Illum", 1.0f);
            }
            EnableDisableMeshRenderers(slideCounter, true);
            EnableDisableSkinnedMeshRenderers(slideCounter, true);

            transform.position = cameraPositions[slideCounter].position;
            transform.rotation = cameraPositions[slideCounter].rotation;

            EnableDisableMeshRenderers(slideCounter + 1, false);
            EnableDisableSkinnedMeshRenderers(slideCounter + 1, false);

        }

        //Avatar slide anims
        if (Input.GetKeyDown(KeyCode.UpArrow) && slideCounter == AvatarSlide)
        {
           // Up arrow fades the avatar in over 2 seconds to "_Illum" about 2, with range rising
           // from 5 to about 7; down arrow fades it out.
           StartCoroutine(LightUpAnimableCharacter(0, AvatarCharacter, 2.0f, 2.0f, 1.0f));
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) && slideCounter == AvatarSlide)
        {
            StartCoroutine(LightDownAnimableCharacter(0, AvatarCharacter, 2.0f, 2.0f));
        }

        //AutoPlay next Scene
        if (autoPlay)
        {
            autoPlay = false;
            // Starts the next automatic step 3 seconds from now; autoPlay is cleared first so only
            // one step is started per trigger.
            StartCoroutine(StartAnimWithDelay(3.0f));
        }
    }

    /**
     * Coroutine to auto start the next scene when needed.
     */
    IEnumerator StartAnimWithDelay(float delay)
    {
        // One automatic step: wait, run the current slide's animation to its end, wait 2 seconds
        // and transition, wait 5 seconds, then re-arm autoPlay.
        yield return new WaitForSeconds(delay);
        yield return StartCoroutine(StartAnim(slideCounter));

        yield return StartCoroutine(PlayCameraTransitionWithDelay(2.0f));
        yield return new WaitForSeconds(5.0f);
        autoPlay = true;
        // Checked after the transition, so slideCounter already holds the new slide here.
        if (slideCounter == AvatarSlide)
        {
            yield return StartCoroutine(LightUpAnimableCharacter(0, AvatarCharacter, 2.0f, 2.0f, 1.0f));
            yield return new WaitForSeconds(2.0f);
            yield return StartCoroutine(LightDownAnimableCharacter(0, AvatarCharacter, 2.0f, 2.0f));
            yield return new WaitForSeconds(2.0f);
        }
        if (slideCounter == MerciSlide)
        {
            // Reaching the Merci slide in auto mode loads the "AnimLogo" scene.
            Application.LoadLevel("AnimLogo");
        }
    }

    IEnumerator PlayCameraTransitionWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Slide 12 is prototypeSlide + 1; its light is zeroed before leaving it.
        if (slideCounter == prototypeSlide + 1)
        {
            prototypeLight.intensity = 0;
        }
        PlayCameraTransition();
    }
    
    /**
     * Method to play the camera transition we want.
     */
    void PlayCameraTransition()
    {
        // The clip played belongs to the slide being left. Example: at slide 13 clip 13 plays, the
        // counter becomes 14, and FadeInUniversLight starts.
        animation.CrossFade(transitionAnimations[slideCounter].name);
        slideCounter++;
        if (slideCounter > transitionAnimations.Length)
        {
            slideCounter = transitionAnimations.Length - 1;
        }
        // Each check below reacts to the slide just arrived at.
        if (slideCounter == MerciSlide)
        {
            StartCoroutine(FadeOutMeshRenderer(Merci.GetComponent<MeshRenderer>(), 4.0f, 1.0f, 5.0f));
        }
        if (slideCounter == AvatarSlide)
        {
            AvatarCharacter.GetComponentInChildren<Light>().enabled = true;
        }
        if (slideCounter == UniversGraphiqueSlide)
        {
            StartCoroutine(FadeInUniversLight());
        }
        if (slideCounter == UniversGraphiqueSlide + 1)
        {
            // Arriving at slide 15 fades the univers light out and runs universRunner across it.
            StartCoroutine(FadeOutUniversLightAndStartAnim());
        }
        if (slideCounter == prototypeSlide)
        {
            StartCoroutine(FadeInPrototypeLight());
        }
        if (slideCounter == prototypeSlide + 1 && loadPrototype)
        {
            StartCoroutine(FadeOutPrototypeLight());
        }
        if (slideCounter == pitchSlide)
        {
            StartCoroutine(PitchAnim());
        }

        if (slideCounter == EquipeSlide)
        {
            // Lights the Equipe character after 1 second, over 2 seconds, to "_Illum" about 0.8
            // and light range about 5.8.
            StartCoroutine(LightUpAnimableCharacter(1.0f, CharacterEquipe, 2.0f, 0.8f, 1.0f));
        }

        // The new slide is shown now, but the old one stays visible for one more second while the
        // camera clip moves, then DelayToTurnOffRenderer hides it.
        EnableDisableMeshRenderers(slideCounter, true);
        EnableDisableSkinnedMeshRenderers(slideCounter, true);
        StartCoroutine(DelayToTurnOffRenderer());
    }

    /// <summary>
    /// Timeline from start: the runner lights up and runs for 5 seconds. Shooters one, two and
    /// three each light up, and each fires 0.2 seconds after lighting. The third fires at about 3.1
    /// seconds, and the runner is killed at about 3.2. Everything resets at about 5.7 seconds,
    /// after MoveRunner's 5 second loop has ended, so the restored position is not moved again.
    /// </summary>
    IEnumerator PitchAnim()
    {
        Vector3 startPosition = Runner.transform.position;

        StartCoroutine(LightUpAnimableCharacter(0,Runner, 1, 1, 1));

        StartCoroutine(MoveRunner());
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(LightUpAnimableCharacter(0,ShooterOne, 0.5f, 2, 1));
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(ShootWithAnimableCharacter(ShooterOne, ShooterOneTarget.transform.position, 0.12f));
        yield return new WaitForSeconds(1.0f);
        // With length 1 and increment 3, the shooter's "_Illum" drops from 1 and is clamped at 0
        // after about a third of a second.
        StartCoroutine(LightDownAnimableCharacter(0, ShooterOne, 1, 3));
        
        StartCoroutine(LightUpAnimableCharacter(0,ShooterTwo, 0.5f, 2, 1));
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(ShootWithAnimableCharacter(ShooterTwo, ShooterTwoTarget.transform.position, 0.12f));
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(LightDownAnimableCharacter(0, ShooterTwo, 3, 3));
        
        StartCoroutine(LightUpAnimableCharacter(0, ShooterThree, 0.5f, 2, 1));
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(ShootWithAnimableCharacter(ShooterThree, ShooterThreeTarget.transform.position, 0.12f));

        // Stops the run animation while MoveRunner keeps translating the runner until its 5
        // seconds are up.
        Runner.GetComponent <CharacterAnimatorForAnimation>().Run(false);

        yield return new WaitForSeconds(0.1f);
        Runner.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(false);
        KillAnimableCharacter(Runner);
        
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(LightDownAnimableCharacter(0, ShooterThree, 3, 3));

        yield return new WaitForSeconds(2.0f);
        // Undoes KillAnimableCharacter's hiding so the pitch animation can be replayed from the
        // start position.
        Runner.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
        Runner.transform.position = startPosition;
        // Removes the scene object named "DeadCharacter"; GameObject.Find returns null if there is
        // none.
        Destroy(GameObject.Find("DeadCharacter"));
    }

    IEnumerator MoveRunner()
    {
        Runner.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(true);
        Runner.GetComponent<CharacterAnimatorForAnimation>().Run(true);

        float Runner_RunTimer = Time.time;
        // 5 seconds at 2 units per second moves the runner about 10 units along its own forward
        // axis.
        while (Time.time < Runner_RunTimer + 5)
        {
            Runner.transform.Translate(Vector3.forward * 2 * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Plays the shoot animation and sound, then waits Delay seconds before the child projectile
    /// fires at Target, so the laser follows the gesture.
    /// </summary>
    IEnumerator ShootWithAnimableCharacter(GameObject AnimableCharacter, Vector3 Target, float Delay)
    {
        AnimableCharacter.GetComponent<CharacterAnimatorForAnimation>().Shoot();
        AnimableCharacter.GetComponentInChildren<AnimableCharSoundEmitter>().PlayShootSound();
        yield return new WaitForSeconds(Delay);
        AnimableCharacter.GetComponentInChildren<RailgunProjectilBehaviourForAnimation>().InitializeLaser(Target);
    }

    /// <summary>
    /// Replaces the character with a DyingCharacter instance at the same pose, and hides and
    /// darkens the original so it can be shown again later.
    /// </summary>
    void KillAnimableCharacter(GameObject AnimableCharacter)
    {
        AnimableCharacter.GetComponentInChildren<AnimableCharSoundEmitter>().PlayCrumbleSound();
        Instantiate(DyingCharacter, AnimableCharacter.transform.position, AnimableCharacter.transform.rotation);
        AnimableCharacter.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        AnimableCharacter.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", 0f);
        AnimableCharacter.GetComponentInChildren<Light>().intensity = 0;
    }

    /// <summary>
    /// After Delay, resets light range to 5. For Length seconds it then adds Increment * dt /
    /// Length to "_Illum" and intensity, and Increment * lightRangeCoefficient * dt / Length to
    /// range. "_Illum" starts from 0 whatever the material held. Example: (0, universRunner, 2, 1,
    /// 8) ends with "_Illum" about 1 and range about 13.
    /// </summary>
    IEnumerator LightUpAnimableCharacter(float Delay, GameObject AnimableCharacter, float Length, float Increment, float lightRangeCoefficient)
    {
        yield return new WaitForSeconds(Delay);
        float Char_IlluminationTimer = Time.time;
        float Char_Illum = 0;
        AnimableCharacter.GetComponentInChildren<Light>().range = 5;

        while (Time.time < Char_IlluminationTimer + Length)
        {
            Char_Illum += Increment * Time.deltaTime / Length;
            AnimableCharacter.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", Char_Illum);
            AnimableCharacter.GetComponentInChildren<Light>().intensity += Increment * Time.deltaTime / Length;
            AnimableCharacter.GetComponentInChildren<Light>().range += (Increment * lightRangeCoefficient) * Time.deltaTime / Length;
            yield return null;
        }
    }

    /// <summary>
    /// "_Illum" starts from 1 whatever the material held, falls by Increment over Length, and is
    /// clamped at 0. Intensity and range fall by Increment in total without clamping.
    /// </summary>
    IEnumerator LightDownAnimableCharacter(float Delay, GameObject AnimableCharacter, float Length, float Increment)
    {
        yield return new WaitForSeconds(Delay);
        float Char_IlluminationTimer = Time.time;
        float Char_Illum = 1;

        while (Time.time < Char_IlluminationTimer + Length)
        {
            Char_Illum -= Increment * Time.deltaTime / Length;
            if (Char_Illum < 0)
                Char_Illum = 0;
            AnimableCharacter.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("_Illum", Char_Illum);
            AnimableCharacter.GetComponentInChildren<Light>().intensity -= Increment * Time.deltaTime / Length;
            AnimableCharacter.GetComponentInChildren<Light>().range -= Increment * Time.deltaTime / Length;
            yield return null;
        }
    }

    /// <summary>
    /// Waits 5 seconds, then raises the prototype light by about 1 over 3 seconds.
    /// </summary>
    IEnumerator FadeInPrototypeLight()
    {
        yield return new WaitForSeconds(5);
        float prototypeLightTimer = Time.time;
        while (Time.time < prototypeLightTimer + 3)
        {
            prototypeLight.intensity += 1f * (Time.deltaTime / 3);
            yield return null;
        }
    }

    /// <summary>
    /// Same timing as FadeInPrototypeLight, lowering the light by about 1.
    /// </summary>
    IEnumerator FadeOutPrototypeLight()
    {
        yield return new WaitForSeconds(5);
        float prototypeLightTimer = Time.time;
        while (Time.time < prototypeLightTimer + 3)
        {
            prototypeLight.intensity -= 1f * (Time.deltaTime / 3);
            yield return null;
        }
    }


    /// <summary>
    /// Starts at 0.606, about what CameraLightUp reaches, and loses 0.6 over 2 seconds, ending near
    /// 0.006.
    /// </summary>
    IEnumerator CameraLightDown()
    {
        float cameraLightTimer = Time.time;
        Light cameraLight = this.gameObject.GetComponentInChildren<Light>(); 
        cameraLight.light.intensity = 0.606f;

        while (Time.time < cameraLightTimer + 2.0f)
        {
            cameraLight.light.intensity -= 0.6f * (Time.deltaTime / 2.0f);
            yield return null;
        }
    }

    /// <summary>
    /// The camera light fade runs alongside and is not awaited. After delay seconds, the mesh's
    /// "_Illum" falls from 1 by increments over length seconds.
    /// </summary>
    IEnumerator FadeOutMeshRenderer(MeshRenderer mesh, float length, float increments, float delay)
    {
        //lower camera light at the same time coroutine
        StartCoroutine(CameraLightDown());
        yield return new WaitForSeconds(delay);
        float meshIllumTimer = Time.time;
        float meshIllum = 1f;

        while (Time.time < meshIllumTimer + length)
        {
            meshIllum -= increments * (Time.deltaTime / length);
            mesh.material.SetFloat("_Illum", meshIllum);
            yield return null;
        }

    }

    /// <summary>
    /// Holds input for about 5 seconds: a 1 second wait, then the univers light gains about 1 over
    /// 4 seconds.
    /// </summary>
    IEnumerator FadeInUniversLight()
    {
        animationIsPlaying = true;
        yield return new WaitForSeconds(1);
        float UniversLightTimer = Time.time;

        while (Time.time < UniversLightTimer + 4)
        {
            universGraphiqueLight.intensity += 1f * (Time.deltaTime / 4);
            yield return null;
        }
        animationIsPlaying = false;
    }

    /// <summary>
    /// Holds input for about 7.8 seconds. It dims the univers light by 1 over 2 seconds, then runs
    /// universRunner forward at 5 units per second for 3.8 seconds (about 19 units). It then awaits
    /// a 2 second fade-out and restores the saved pose.
    /// </summary>
    IEnumerator FadeOutUniversLightAndStartAnim()
    {
        animationIsPlaying = true;

        Vector3 position = universRunner.transform.position;
        Quaternion rotation = universRunner.transform.rotation;

        //lower lightUp
        float UniversLightTimer = Time.time;

        while (Time.time < UniversLightTimer + 2)
        {
            universGraphiqueLight.intensity -= 1f * (Time.deltaTime / 2);
            yield return null;
        }

        // Not awaited, so the runner lights up over 2 seconds while it is already running.
        StartCoroutine(LightUpAnimableCharacter(0, universRunner, 2, 1, 8));
        universRunner.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(true);
        universRunner.GetComponent<CharacterAnimatorForAnimation>().Run(true);

        float universRunner_RunTimer = Time.time;
        while (Time.time < universRunner_RunTimer + 3.8f)
        {
            universRunner.transform.Translate(Vector3.forward * 5 * Time.deltaTime);
            yield return null;
        }
        universRunner.GetComponent<CharacterAnimatorForAnimation>().Run(false);
        universRunner.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(false);

        yield return StartCoroutine(LightDownAnimableCharacter(0, universRunner, 2, 1));

        //reset 
        universRunner.transform.position = position;
        universRunner.transform.rotation = rotation;
        universRunner.GetComponentInChildren<Light>().intensity = 0;
        animationIsPlaying = false;
    }

    //coroutine to turn off the renderer of the previous slide whe we display the new one
    IEnumerator DelayToTurnOffRenderer()
    {
        // slideCounter is read after the wait, so the slide hidden is the one before whatever
        // slide is current one second after the transition.
        yield return new WaitForSeconds(1.0f);
        if (slideCounter == AvatarSlide + 1)
        {
            AvatarCharacter.GetComponentInChildren<Light>().enabled = false;
        }
        if (slideCounter == EquipeSlide + 1)
        {
            CharacterEquipe.GetComponentInChildren<Light>().intensity = 0;
        }

        EnableDisableMeshRenderers(slideCounter - 1, false);
        EnableDisableSkinnedMeshRenderers(slideCounter - 1, false);
    }

    /// <summary>
    /// SlideNumber must index cameraPositions; -1 or Length throws IndexOutOfRangeException.
    /// GetComponentsInChildren includes the slide Transform's own renderer but skips inactive
    /// children.
    /// </summary>
    void EnableDisableMeshRenderers(int SlideNumber, bool EnabledOrNot) 
    {
        prezMeshes = cameraPositions[SlideNumber].gameObject.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer mesh in prezMeshes)
        {
            mesh.enabled = EnabledOrNot;
        }
    }

    /// <summary>
    /// Same as EnableDisableMeshRenderers for skinned character meshes; it overwrites the
    /// allCharMeshes array that Start filled.
    /// </summary>
    void EnableDisableSkinnedMeshRenderers(int SlideNumber, bool EnabledOrNot)
    {
        allCharMeshes = cameraPositions[SlideNumber].gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach(SkinnedMeshRenderer charMesh in allCharMeshes)
        {
            charMesh.enabled = EnabledOrNot;
        }
    }

    /**
     * Method to make all animation start.
     */
    IEnumerator StartAnim(int slideNum) 
    {
        // Slides 7, 8 and 10 lock input before running their animation, and that animation clears
        // the lock itself. Slide 12 only acts when loadPrototype is set: it fades the prototype
        // mesh over 2 seconds after a 2 second wait, then loads "GameScene".
        switch(slideNum) 
        {
            case 7:
                animationIsPlaying = true;
                yield return StartCoroutine(IlluminationAnim());
                break;
            case 8:
                animationIsPlaying = true;
                yield return StartCoroutine(RailgunAnim());
                break;
            case 10:
                animationIsPlaying = true;
                yield return StartCoroutine(CloakAnim());
                break;
            case 12:
                if (loadPrototype)
                {
                    yield return StartCoroutine(FadeOutMeshRenderer(Prototype.GetComponent<MeshRenderer>(), 2, 1.0f, 2));
                    Application.LoadLevel("GameScene");
                }
                break;
        }
    }

    IEnumerator IlluminationAnim() 
    {
        // The energy bar is shown from empty and rises with the character's glow.
        this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 0.0f;
        this.EnergyBar.GetComponent<GUITexture>().enabled = true;

        Vector3 startPosition = Character_Illum.transform.position;
        Quaternion startRotation = Character_Illum.transform.rotation;

        Character_Illum.GetComponent<CharacterAnimatorForAnimation>().Run(true);
        Character_Illum.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(true);

        Character_IllumRunTimer = Time.time;
        // Over 5 seconds at CharMoveSpeed 5 the character covers about 25 units. "_Illum" and
        // energy each gain about 1.25, intensity about 1.67 and range about 5.
        while (Time.time < Character_IllumRunTimer + 5)
        {
            Character_Illum.transform.Translate(Vector3.forward * CharMoveSpeed * Time.deltaTime);
            Character_IllumIllumination += 1.0f * (Time.deltaTime / 4);
            Character_IllumSkin.material.SetFloat("_Illum", Character_IllumIllumination);
            Character_IllumLight.intensity += 1f * (Time.deltaTime / 3);
            Character_IllumLight.range += 1 * Time.deltaTime;

            this.EnergyBar.GetComponent<EnergyBar>().actualEnergy += 1.0f * (Time.deltaTime / 4);
            yield return null;
        }
        Character_Illum.GetComponent<CharacterAnimatorForAnimation>().Run(false);
        Character_Illum.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(false);
        
        // Restores the saved pose and the dark defaults (range 4) so the animation can be
        // replayed, then releases input.
        Character_Illum.transform.position = startPosition;
        Character_Illum.transform.rotation = startRotation;
        Character_IllumIllumination = 0f;
        Character_IllumSkin.material.SetFloat("_Illum", Character_IllumIllumination);
        Character_IllumLight.intensity = 0f;
        Character_IllumLight.range = 4;

        animationIsPlaying = false;

        this.EnergyBar.GetComponent<GUITexture>().enabled = false;
        this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 0.0f;
    }

    IEnumerator RailgunAnim() 
    {
        // Char one starts running; 0.7 seconds later char two runs for 0.8 seconds, so both finish
        // at about 1.5 seconds before the awaited shot.
        this.EnergyBar.GetComponent<GUITexture>().enabled = true;
        this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 1;
        StartCoroutine(MoveRailGunCharOne());
        yield return new WaitForSeconds(0.7f);
        yield return StartCoroutine(MoveRailGunCharTwo());
        this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 0;
        yield return StartCoroutine(ShootRailGunCharTwo());
        // Runs after the laser has been fired at char one, replacing char one with a dying
        // instance.
        CharRailGunOneDies();
        yield return new WaitForSeconds(2f);
        yield return new WaitForSeconds(1.0f);

        // Fades char two together with the dead character's meshes, then ResetRailgunAnimChars
        // restores both and releases input.
        yield return StartCoroutine(FadeOutRailGunAnimationChars());
        this.EnergyBar.GetComponent<GUITexture>().enabled = false;
        ResetRailgunAnimChars();
    }

    IEnumerator MoveRailGunCharOne() 
    {
        // Saved here so ResetRailgunAnimChars can put the character back; only position changes,
        // since the run only translates.
        Character_RailGunOneStartposition = Character_RailGunOne.transform.position;

        Character_RailGunOne.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(true);
        Character_RailGunOne.GetComponent<CharacterAnimatorForAnimation>().Run(true);

        Character_RailGunOneRunTimer = Time.time;
        // Over 1.5 seconds "_Illum" rises by about 1 and intensity by about 0.75.
        while (Time.time < Character_RailGunOneRunTimer + 1.5f)
        {
            Character_RailGunOne.transform.Translate(Vector3.forward * CharMoveSpeed * Time.deltaTime);
            Character_RailGunOneIllumination += 1.0f * (Time.deltaTime / 1.5f);
            Character_RailGunOneSkin.material.SetFloat("_Illum", Character_RailGunOneIllumination);
            Character_RailGunOneLight.intensity += 1f * (Time.deltaTime / 2);
            Character_RailGunOneLight.range += 1 * Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator MoveRailGunCharTwo() 
    {
        Character_RailGunTwoStartposition = Character_RailGunTwo.transform.position;

        Character_RailGunTwo.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(true);
        Character_RailGunTwo.GetComponent<CharacterAnimatorForAnimation>().Run(true);
       
        Character_RailGunTwoRunTimer = Time.time;
        // Over 0.8 seconds "_Illum" rises by about 1.2 (1.5 per second).
        while (Time.time < Character_RailGunTwoRunTimer + 0.8f) 
        {
            Character_RailGunTwo.transform.Translate(Vector3.forward * CharMoveSpeed * Time.deltaTime);
            Character_RailGunTwoIllumination += 1.0f * (Time.deltaTime * 1.5f);
            Character_RailGunTwoSkin.material.SetFloat("_Illum", Character_RailGunTwoIllumination);
            Character_RailGunTwoLight.intensity += 1f * (Time.deltaTime / 2);
            Character_RailGunTwoLight.range += 1 * Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator ShootRailGunCharTwo() 
    {
        Character_RailGunTwo.GetComponent<CharacterAnimatorForAnimation>().Run(false);
        Character_RailGunTwo.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(false);
        Character_RailGunTwo.GetComponentInChildren<AnimableCharSoundEmitter>().PlayShootSound();
        Character_RailGunTwo.GetComponent<CharacterAnimatorForAnimation>().Shoot();
        // Aims 1.5 units above char one's origin; the laser is fired 0.12 seconds after the shoot
        // animation starts.
        Vector3 ImpactPoint = Character_RailGunOne.transform.position;
        ImpactPoint.y += 1.5f;
        yield return new WaitForSeconds(0.12f);
        Character_RailGunOneProjectile.GetComponent<RailgunProjectilBehaviourForAnimation>().InitializeLaser(ImpactPoint);
    }

    void CharRailGunOneDies() 
    {
        Character_RailGunOne.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(false);
        Character_RailGunOne.GetComponentInChildren<AnimableCharSoundEmitter>().PlayCrumbleSound();

        Instantiate(DyingCharacter, Character_RailGunOne.transform.position, Character_RailGunOne.transform.rotation);
        Character_RailGunOne.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        Character_RailGunOneLight.enabled = false;
    }

    IEnumerator FadeOutRailGunAnimationChars() 
    {
        // Needs an object named "DeadCharacter" to exist, otherwise GameObject.Find returns null
        // and this line throws.
        MeshRenderer[] deadCharSkin = GameObject.Find("DeadCharacter").GetComponentsInChildren<MeshRenderer>();

        FadeOutTimer = Time.time;
        while (Time.time < FadeOutTimer + 3) 
        {
            Character_RailGunTwoIllumination -= 1.0f * (Time.deltaTime / 1.5f);
            Character_RailGunTwoSkin.material.SetFloat("_Illum", Character_RailGunTwoIllumination);
            Character_RailGunTwoLight.intensity -= 1 * (Time.deltaTime / 6);
            Character_RailGunTwoLight.range -= 5.82f * (Time.deltaTime / 6);
            
            foreach(MeshRenderer mesh in deadCharSkin)
            {
                // The dead character's meshes share char two's fading "_Illum" value, so both fade
                // together.
                mesh.material.SetFloat("_Illum", Character_RailGunTwoIllumination);
            }
            
            yield return null;
        }
    }

    void ResetRailgunAnimChars() 
    {
        Character_RailGunOne.transform.position = Character_RailGunOneStartposition;
        Character_RailGunOne.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
        Character_RailGunOneLight.enabled = true;
        Character_RailGunOneIllumination = 0f;
        Character_RailGunOneSkin.material.SetFloat("_Illum", Character_RailGunOneIllumination);
        Character_RailGunOneLight.intensity = 0f;
        Character_RailGunOneLight.range = 4;

        Character_RailGunTwo.transform.position = Character_RailGunTwoStartposition;
        Character_RailGunTwoIllumination = 0f;
        Character_RailGunTwoSkin.material.SetFloat("_Illum", Character_RailGunTwoIllumination);
        Character_RailGunTwoLight.intensity = 0f;
        Character_RailGunTwoLight.range = 4;

        // Removes the dying instance so the next run starts with only the two live characters.
        Destroy(GameObject.Find("DeadCharacter"));

        animationIsPlaying = false;
    }

    IEnumerator PlayCloakSound()
    {    
            // Plays 0.3 seconds after being started and drops the energy bar to 0.5; the final 2
            // second wait only delays the coroutine's end.
            yield return new WaitForSeconds(0.3f);
            Cloak.Play();
            this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 0.5f;
            yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Runs 8 seconds. From 1.5 to 4.7 seconds the character turns 1.3 degrees per frame, so the
    /// total turn depends on frame rate, and the cloak sound starts once. From 2 to 5 seconds the
    /// character is held dark; outside that window it glows and the energy bar refills.
    /// </summary>
    IEnumerator CloakAnim() 
    {
        this.EnergyBar.GetComponent<GUITexture>().enabled = true;
        this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 1;
        Vector3 startPosition = Character_Cloak.transform.position;
        Quaternion startRotation = Character_Cloak.transform.rotation;

        Character_Cloak.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(true);
        Character_Cloak.GetComponent<CharacterAnimatorForAnimation>().Run(true);

        Character_CloakRunTimer = Time.time;
        bool playCloakSound = true;
        while (Time.time < Character_CloakRunTimer + 8) 
        {
            if ((Time.time > Character_CloakRunTimer + 1.5f) && (Time.time < Character_CloakRunTimer + 4.7f)) 
            {
                // The local flag makes PlayCloakSound start only once, even though the window
                // spans many frames.
                if (playCloakSound) {
                    StartCoroutine(PlayCloakSound()); 
                    playCloakSound = false;
                }
                Character_Cloak.transform.Rotate(Vector3.down * 1.3f);
            }
            Character_Cloak.transform.Translate(Vector3.forward * CharMoveSpeed * Time.deltaTime);

            if ((Time.time > Character_CloakRunTimer + 2f) && (Time.time < Character_CloakRunTimer + 5f))
            {
                // Held at zero every frame of the window, so the glow restarts from 0 at 5 seconds
                // and reaches about 1.5 by 8 seconds.
                Character_CloakIllumination = 0;
                Character_CloakSkin.material.SetFloat("_Illum", Character_CloakIllumination);
                Character_CloakLight.intensity = 0;
                Character_CloakLight.range = 4;
            }
            else 
            {
                this.EnergyBar.GetComponent<EnergyBar>().actualEnergy += 1.0f * (Time.deltaTime / 4);
                Character_CloakIllumination += 1.0f * (Time.deltaTime / 2);
                Character_CloakSkin.material.SetFloat("_Illum", Character_CloakIllumination);
                Character_CloakLight.intensity += 1f * (Time.deltaTime / 1.5f);
                Character_CloakLight.range += 1 * Time.deltaTime;
            }
            yield return null;
        }
        playCloakSound = true;
        this.EnergyBar.GetComponent<GUITexture>().enabled = false;
        this.EnergyBar.GetComponent<EnergyBar>().actualEnergy = 0.5f;

        Character_Cloak.GetComponentInChildren<AnimableCharSoundEmitter>().PlayStepSound(false);
        Character_Cloak.GetComponent<CharacterAnimatorForAnimation>().Run(false);
        // Restores the saved pose and the dark defaults so the cloak animation can be replayed,
        // then releases input.
        Character_Cloak.transform.position = startPosition;
        Character_Cloak.transform.rotation = startRotation;
        Character_CloakIllumination = 0f;
        Character_CloakSkin.material.SetFloat("_Illum", Character_CloakIllumination);
        Character_CloakLight.intensity = 0f;
        Character_CloakLight.range = 4;

        animationIsPlaying = false;
    }
}
