// The intro scenes (AnimLogo, SplashScreen) built from placeholder assets, plus the animated
// character, railgun projectile and dying-character prefab that the presentation shares.
using UnityEngine;

namespace GlowHost
{
    public static class IntroScenes
    {
        public static void AnimLogo()
        {
            // Runs first because the lookup of AnimShatteredCharacter further down needs the
            // prefabs that DyingPrefab makes; without them GetChild has nothing to work on.
            GameObject dying = DyingPrefab();
            GameObject cam = Build.Obj("Main Camera", null, new Vector3(0f, 3f, -15f));
            cam.tag = "MainCamera";
            Camera camera = Build.Add<Camera>(cam);
            Build.Add<AudioListener>(cam);
            Build.Sound(cam, "GlowIntroTheme", 14f);
            Animation anim = Build.Add<Animation>(cam);
            // The camera clip is only registered here; with playAutomatically false it does not
            // start by itself.
            anim.playAutomatically = false;
            anim.AddClip(Build.Clip("Anim Camera", 6f));
            VideoManagerForAnimation video = Build.Add<VideoManagerForAnimation>(cam);

            GameObject logo = Build.Obj("GlowLogo", null, new Vector3(0f, 6f, 10f));
            Build.Mesh(logo, "GlowLogo");
            GameObject ambient = Build.Obj("AmbientLight", null, new Vector3(0f, 10f, 0f));
            Build.Light(ambient, 0f, 50f);
            // CharacterTwo runs along +x into CharacterOne's line of fire; CharacterOne runs along +z.
            GameObject one = Character("CharacterOne", null, new Vector3(-2f, 0f, -6f), false);
            // Turned to +x at z = 4, CharacterTwo crosses x = -2, CharacterOne's lane, at z = 4,
            // which CharacterOne reaches after moving 10 units along +z from z = -6.
            GameObject two = Character("CharacterTwo", null, new Vector3(-10f, 0f, 4f), false);
            two.transform.eulerAngles = new Vector3(0f, 90f, 0f);

            video.GlowLogo = logo;
            video.CharacterOne = one;
            video.CharacterTwo = two;
            video.AmbientLight = ambient;
            video.DyingCharacter = dying;
            // Child 0 is Fragment_0, the first object DyingPrefab parents under the shattered
            // prefab; its renderer material was replaced by the shared DyingCharMaterial, so all
            // six fragments use what this reads.
            video.DyingCharMaterial = World.current.FindPrefab("AnimShatteredCharacter").transform.GetChild(0)
                .GetComponent<MeshRenderer>().sharedMaterial;
            // Find matches the direct child named "RightHand" that Character creates.
            video.projectile = Projectile("RailgunProjectile", null, one.transform.Find("RightHand"), camera);
        }

        public static void SplashScreen()
        {
            GameObject cam = Build.Obj("Main Camera");
            cam.tag = "MainCamera";
            Build.Add<Camera>(cam);
            Build.Add<GUILayer>(cam);
            Build.Add<AudioListener>(cam);
            // The GUITexture is placed at (0.5, 0.5), the centre of the screen.
            GameObject splash = Build.Obj("SplashScreen", null, new Vector3(0.5f, 0.5f, 0f));
            GUITexture tex = Build.Add<GUITexture>(splash);
            tex.texture = Build.Tex("GlowSplashScreen", 1024, 768);
            Build.Add<SplashScreenScript>(splash).splashScreenTexture = tex;
        }

        // An animated character: Animator (base and shoot layers) on the root; children: its light
        // (first, so GetComponentInChildren<Light> finds it), skin, right hand, and sound emitter.
        internal static GameObject Character(string name, GameObject parent, Vector3 localPos, bool sounds)
        {
            GameObject c = Build.Obj(name, parent, localPos);
            Animator animator = Build.Add<Animator>(c);
            animator.AddLayer("Base Layer");
            animator.AddLayer("Shoot");
            animator.AddState(0, "Jump", "Jump");
            animator.AddState(1, "Shoot", "Shoot");
            Build.Add<CharacterAnimatorForAnimation>(c);
            Build.Light(Build.Obj("CharacterLight", c, new Vector3(0f, 2f, 0f)), 0f, 4f);
            Build.Skin(Build.Obj("CharacterMesh", c), "CharacterSkin");
            Build.Obj("RightHand", c, new Vector3(0.4f, 1.4f, 0.5f));
            // Only callers passing true get an emitter; its three sources are added in the order
            // step loop, shot, crumble, and only the step loop loops.
            if (sounds)
            {
                GameObject s = Build.Obj("SoundEmitter", c);
                Build.Sound(s, "StepLoop", 0.5f).loop = true;
                Build.Sound(s, "RailgunShot", 1f);
                Build.Sound(s, "Crumble", 1.5f);
                Build.Add<AnimableCharSoundEmitter>(s);
            }
            return c;
        }

        // A railgun laser (LineRenderer) with its explosion (particles and a light) as a root object.
        internal static Transform Projectile(string name, GameObject parent, Transform hand, Camera cam)
        {
            GameObject p = Build.Obj(name, parent);
            Build.Add<LineRenderer>(p);
            RailgunProjectilBehaviourForAnimation rail = Build.Add<RailgunProjectilBehaviourForAnimation>(p);
            // The parent argument applies only to the laser; the explosion takes the laser's name
            // plus "Explosion" (for example "RailgunProjectileExplosion") and is made at the root.
            GameObject explosion = Build.Obj(name + "Explosion");
            Build.Add<ParticleSystem>(explosion);
            Build.Add<RailGunProjectileExplosionForAnimation>(explosion);
            // The explosion light is created switched off, with intensity 0 and range 5.
            Build.Light(Build.Obj("ExplosionLight", explosion), 0f, 5f).enabled = false;
            rail.projectileExplosion = explosion.transform;
            // The intro characters have a single hand, so the same transform fills both the
            // first-person and the third-person hand.
            rail.rightHandFirst = hand;
            rail.rightHandThird = hand;
            rail.mainCam = cam;
            return p.transform;
        }

        // Prefabs AnimDyingCharacter (plays its dying clip, then becomes AnimShatteredCharacter) and
        // AnimShatteredCharacter (fragments sharing the DyingCharMaterial), once per world.
        internal static GameObject DyingPrefab()
        {
            World w = World.current;
            GameObject dying = w.FindPrefab("AnimDyingCharacter");
            // A second call in the same world returns the existing prefab, and the shattered
            // prefab is not rebuilt.
            if (dying != null)
            {
                return dying;
            }
            // Built before the dying prefab because the dying prefab's script keeps a reference to
            // it.
            GameObject shattered = w.CreatePrefab("AnimShatteredCharacter");
            Material mat = Build.Mat("DyingCharMaterial");
            for (int i = 0; i < 6; i++)
            {
                // The six fragments are stacked 0.3 apart along y, from 0 up to 1.5.
                GameObject f = Build.Obj("Fragment_" + i, shattered, new Vector3(0f, 0.3f * i, 0f));
                // Build.Mesh gives each fragment its own material, and the line replaces it with
                // the one shared material made above.
                Build.Mesh(f, "DyingCharMaterial").sharedMaterial = mat;
            }
            Build.Add<ShatteredCharacterScriptForAnimation>(shattered);
            dying = w.CreatePrefab("AnimDyingCharacter");
            Build.Skin(Build.Obj("CharacterMesh", dying), "CharacterSkin");
            Animation anim = Build.Add<Animation>(dying);
            AnimationClip clip = Build.Clip("Dying", 1f);
            anim.AddClip(clip);
            // The dying clip becomes the default clip and plays automatically, unlike the camera
            // clips, which are only registered.
            anim.clip = clip;
            anim.playAutomatically = true;
            Build.Add<DyingCharacterScriptForAnimation>(dying).shatteredCharacter = shattered;
            return dying;
        }
    }
}
