// The multiplayer prefabs (assets), built once per world: children are parented to the prefab
// before they get components, so they stay assets and take no scene view IDs.
using UnityEngine;

namespace GlowHost
{
    public static class Prefabs
    {
        /// <summary>
        /// There are eleven characters, and their order here is the order Digits returns.
        /// </summary>
        const string DigitChars = "0123456789.";

        public static void Ensure()
        {
            // The Player prefab marks a finished build, so later calls in the same world make
            // nothing.
            if (World.current.FindPrefab("Player") != null)
                return;
            foreach (char c in DigitChars)
                Build.Mesh(World.current.CreatePrefab(c.ToString()), "Digit_" + c, false);
            GameObject shattered = ShatteredCharacter();
            // The arguments are evaluated left to right: EnergyBar, then DyingCharacter, then
            // DeathCamera. All three, and the shattered body before them, must exist before Player
            // stores references to them.
            GameObject player = Player(EnergyBar(), DyingCharacter(shattered), DeathCamera());
            ServerCamera();
            Build.Add<PlayerName>(World.current.CreatePrefab("NameManager"));
            for (int i = 0; i < 2; i++)
            {
                // Each spawn manager stores the player prefab, so it is built after Player.
                Level(i);
                SpawnManager(i, player);
            }
        }

        // DigitManager's templates for "0".."9" and ".", in that order.
        public static Transform[] Digits()
        {
            // Reads the prefabs by name, so Ensure must have run first in this world.
            var digits = new Transform[DigitChars.Length];
            for (int i = 0; i < digits.Length; i++)
                digits[i] = World.current.FindPrefab(DigitChars[i].ToString()).transform;
            return digits;
        }

        static GameObject Player(GameObject energyBar, GameObject dying, GameObject deathCamera)
        {
            GameObject p = World.current.CreatePrefab("Player");
            p.tag = "Player";
            Build.Add<NetworkView>(p);
            Build.Add<Rigidbody>(p);
            CapsuleCollider capsule = Build.Add<CapsuleCollider>(p);
            capsule.height = 2f;
            capsule.radius = 0.5f;
            // With height 2 and centre y = 1, the capsule spans y = 0 to 2, so its bottom sits at
            // the root's origin.
            capsule.center = new Vector3(0f, 1f, 0f);

            // third-person body first: CharSoundController takes the first Animator below the root
            GameObject character = Build.Obj("Character", p);
            Animator body = Build.Add<Animator>(character);
            body.AddLayer("Base Layer");
            body.AddLayer("Shoot");
            body.AddState(0, "Jump", "Jump");
            body.AddState(1, "Shoot", "Shoot");
            body.AddCurve("FootStep", "Vertical Axis", 0.5f);
            Build.Add<RepositionBiped>(character);
            Build.Add<DeathIllumination>(character);
            Build.Skin(Build.Obj("perso", character), "CharacterSkin");
            GameObject handThird = Build.Obj("RightHand_Third", character, new Vector3(0.4f, 1.3f, 0.5f));

            // first-person camera with arms, hand, overheating plate and head look-at target
            GameObject cam = Build.Obj("PlayerCamera", p, new Vector3(0f, 1f, 0f));
            Build.Add<NetworkView>(cam);
            Build.Add<Camera>(cam);
            Build.Add<AudioListener>(cam);
            Build.Add<GUILayer>(cam);
            Build.Add<CharFpsCameraController>(cam);
            GameObject pivot = Build.Obj("ArmsPivot", cam);
            GameObject arms = Build.Obj("Arms", pivot, new Vector3(0f, -0.3f, 0.2f));
            Animator armAnimator = Build.Add<Animator>(arms);
            armAnimator.AddLayer("Base Layer");
            armAnimator.AddState(0, "Arm_fire", "Shoot");
            armAnimator.AddState(0, "Arm_run_aim", "Charged");
            Build.Skin(Build.Obj("perso_bras", arms), "ArmsSkin");
            GameObject handFirst = Build.Obj("RightHand_First", arms, new Vector3(0.3f, 0f, 0.5f));
            GameObject plate = Build.Obj("OverheatingPlane", cam, new Vector3(0f, 0f, 0.4f));
            Build.Mesh(plate, "Overheating", false);
            GameObject lookAt = Build.Obj("LookAtPosition", cam, new Vector3(0f, 0f, 10f));

            // CharSoundController's order
            GameObject emitter = Build.Obj("SoundEmitter", p, new Vector3(0f, 1f, 0f));
            // Nineteen sources of 0.5 s each are added to one emitter in this sequence, and none
            // of them loops.
            foreach (string s in new[] { "Death", "ShootPlayer", "ShootNothing", "Alarm", "RailGunShoot",
                "FootStep01", "FootStep02", "FootStep03", "FootStep04", "WaterFootStep01", "WaterFootStep02",
                "WaterFootStep03", "WaterFootStep04", "OnJump", "DrippingWater", "CloakInterference", "Landing",
                "CloakFail", "Cloak" })
                Build.Sound(emitter, s, 0.5f);

            // The player light starts at intensity 0 with range 5.
            Light playerLight = Build.Light(Build.Obj("PlayerLight", p, new Vector3(0f, 1f, 0f)), 0f, 5f);

            GameObject health = Build.Obj("Health", p, new Vector3(0f, 1f, 0f));
            // Health has its own NetworkView, separate from the root's and the camera's.
            Build.Add<NetworkView>(health);
            CharHealthAndDamageController damage = Build.Add<CharHealthAndDamageController>(health);
            // Both fields point at prefab assets made earlier in Ensure, not at scene objects.
            damage.dyingCharacter = dying;
            damage.deathCamera = deathCamera;

            // Unlike the intro's explosion, this one is a child of the player prefab; its light
            // starts disabled at intensity 1.
            GameObject explosion = Build.Obj("RailGunExplosion", p);
            Build.Add<ParticleSystem>(explosion);
            Build.Sound(explosion, "RailGunExplosion", 1f);
            Build.Add<RailGunProjectileExplosion>(explosion);
            Build.Light(Build.Obj("ExplosionLight", explosion), 1f, 5f).enabled = false;

            GameObject projectile = Build.Obj("RailGunProjectile", p);
            Build.Add<NetworkView>(projectile);
            // The line is given two vertices, one for each end of the laser.
            Build.Add<LineRenderer>(projectile).SetVertexCount(2);
            Build.Light(projectile, 1f, 5f);
            RailGunProjectileBehaviour laser = Build.Add<RailGunProjectileBehaviour>(projectile);
            laser.projectileExplosion = explosion.transform;
            // The laser gets both hands: the arm's hand under the first-person camera and the
            // body's hand under Character.
            laser.rightHandFirst = handFirst.transform;
            laser.rightHandThird = handThird.transform;
            laser.playerCamera = cam.transform;

            Build.Add<CharInputController>(p);
            CharMovementController movement = Build.Add<CharMovementController>(p);
            movement.playerCamera = cam.transform;
            movement.playerCollider = capsule;
            Build.Add<CharGlowController>(p).playerLight = playerLight;
            CharAnimationController animation = Build.Add<CharAnimationController>(p);
            animation.lookAtPosition = lookAt.transform;
            animation.armsPivot = pivot.transform;
            Build.Add<CharSoundController>(p);
            RailGunWeapon railgun = Build.Add<RailGunWeapon>(p);
            railgun.projectile = projectile.transform;
            railgun.overHeatingPlane = plate;
            Build.Add<CloakWeapon>(p);
            Build.Add<CharFpsCameraController>(p);
            CharHudDisplay hud = Build.Add<CharHudDisplay>(p);
            // Three crosshair textures, each at the default 64x64.
            hud.crosshairTextures = new[] { Build.Tex("Crosshair_0"), Build.Tex("Crosshair_1"), Build.Tex("Crosshair_2") };
            hud.energyBar = energyBar;
            Build.Add<CharName>(p);
            Build.Add<NetworkMovementUpdate>(p);
            Build.Add<PlayerScore>(p);
            Build.Add<RemoveAccessToComponents>(p);
            return p;
        }

        static GameObject EnergyBar()
        {
            GameObject bar = World.current.CreatePrefab("Energy Bar");
            // The bar is placed at viewport (0.5, 0.08), centred horizontally near the bottom of
            // the screen.
            bar.transform.position = new Vector3(0.5f, 0.08f, 0f);
            Build.Add<GUITexture>(bar);
            var textures = new Texture[17];
            // Seventeen textures, named EnergyBar_0 to EnergyBar_16, each 256x32.
            for (int i = 0; i < textures.Length; i++)
                textures[i] = Build.Tex("EnergyBar_" + i, 256, 32);
            Build.Add<EnergyBar>(bar).eneryBarTextures = textures;
            return bar;
        }

        static GameObject ShatteredCharacter()
        {
            GameObject body = World.current.CreatePrefab("ShatteredCharacter");
            body.tag = "DeadCharBody";
            Build.Add<ShatteredCharacterScript>(body);
            for (int i = 0; i < 4; i++)
                Build.Mesh(Build.Obj("Fragment_" + i, body, new Vector3(0.2f * (i % 2), 0.4f * i, 0f)), "DeadCharSkin");
            return body;
        }

        static GameObject DyingCharacter(GameObject shattered)
        {
            GameObject dying = World.current.CreatePrefab("DyingCharacter");
            Animation anim = Build.Add<Animation>(dying);
            AnimationClip clip = Build.Clip("Dying", 1.5f);
            anim.AddClip(clip);
            // The 1.5 s dying clip becomes the default clip; playAutomatically is not set here.
            anim.clip = clip;
            Build.Add<DyingCharacterScript>(dying).shatteredCharacter = shattered;
            Build.Skin(Build.Obj("perso", dying), "CharacterSkin");
            GameObject sound = Build.Obj("DeathSoundEmitter", dying, new Vector3(0f, 1f, 0f));
            Build.Sound(sound, "Shatter", 1f);
            Build.Add<DeathSoundEmitterScript>(sound);
            return dying;
        }

        static GameObject DeathCamera()
        {
            GameObject cam = World.current.CreatePrefab("DeathCamera");
            Build.Add<Camera>(cam);
            Build.Add<AudioListener>(cam);
            Build.Add<DeathCameraBehaviour>(cam);
            return cam;
        }

        static void ServerCamera()
        {
            GameObject rig = World.current.CreatePrefab("ServerCamera");
            rig.tag = "ServerCamera";
            GameObject cam = Build.Obj("Camera", rig, new Vector3(0f, 40f, -60f));
            // Pitched 35 degrees down from (0, 40, -60), the view's centre meets y = 0 at about z
            // = -60 + 40 / tan 35 ≈ -2.9, close to the rig's origin.
            cam.transform.localEulerAngles = new Vector3(35f, 0f, 0f);
            Build.Add<Camera>(cam);
            Build.Add<AudioListener>(cam);
            Build.Add<GUILayer>(cam);
            // The script goes on the rig, not on the child that holds the Camera.
            Build.Add<ServerCameraScript>(rig);
        }

        // Ground top at y = 0; water and bat trap well away from the spawn points and the lines
        // between them (spawns sit on the axes, 10 or 12 units out).
        static void Level(int index)
        {
            GameObject level = World.current.CreatePrefab("Level_" + index);
            // side mirrors level 1: the water and bat trap swap x, and the crystal's z flips sign.
            float side = index == 0 ? 1f : -1f;
            GameObject ground = Build.Obj("Ground", level, new Vector3(0f, -0.5f, 0f));
            Build.Mesh(ground, "Ground_" + index);
            Build.Box(ground, new Vector3(200f, 1f, 200f));
            Build.Light(Build.Obj("LevelLight", level, new Vector3(0f, 20f, 0f)), 0.3f, 80f);

            GameObject water = Build.Obj("Water", level, new Vector3(30f * side, 0f, 30f));
            water.tag = "Water";
            Build.Mesh(water, "Water");
            // The 12x12 trigger spans x 24 to 36 (or -36 to -24) and z 24 to 36, while the spawn
            // points lie no more than 12 units out.
            Build.Box(water, new Vector3(12f, 1f, 12f), true);

            GameObject bats = Build.Obj("BatTrap", level, new Vector3(-30f * side, 1.5f, 30f));
            // At y = 1.5 with height 3, the trigger spans y = 0 to 3, from the ground up.
            Build.Box(bats, new Vector3(4f, 3f, 4f), true);
            Build.Sound(bats, "BatScreech", 1f);
            Build.Add<TriggerBatScript>(bats);
            Build.Add<ParticleSystem>(Build.Obj("Bats", bats));
            GameObject batLight = Build.Obj("BatLight", bats, new Vector3(0f, 1f, 0f));
            // The bat light starts disabled and has a Flickering component on the same object.
            Build.Light(batLight, 2f, 8f).enabled = false;
            Build.Add<Flickering>(batLight);

            GameObject wobble = Build.Obj("WobblingCrystal", level, new Vector3(0f, 3f, -30f * side));
            Build.Mesh(wobble, "Crystal");
            // Points at the MeshFilter that Build.Mesh added to the crystal.
            Build.Add<SC_MeshAnimate>(wobble)._MFilter = wobble.GetComponent<MeshFilter>();
        }

        // PlayerSpawn_0/1 face each other along x, 2/3 along z.
        static void SpawnManager(int index, GameObject player)
        {
            GameObject manager = World.current.CreatePrefab("SpawnManager_" + index);
            SpawnScript spawn = Build.Add<SpawnScript>(manager);
            spawn.player = player.transform;
            spawn.countdownTextures = new Texture[11];
            // The loop is inclusive, so i runs from 0 to 10 and fills all eleven slots,
            // Countdown_0 to Countdown_10.
            for (int i = 0; i <= 10; i++)
                spawn.countdownTextures[i] = Build.Tex("Countdown_" + i, 128, 128);
            float d = index == 0 ? 10f : 12f;
            Vector3[] spots = { new Vector3(-d, 0f, 0f), new Vector3(d, 0f, 0f), new Vector3(0f, 0f, -d), new Vector3(0f, 0f, d) };
            // Each yaw turns its point towards the origin: yaw 90 at (-d, 0, 0) faces +x, yaw -90
            // at (d, 0, 0) faces -x, yaw 0 at (0, 0, -d) faces +z, and yaw 180 at (0, 0, d) faces
            // -z.
            float[] yaws = { 90f, -90f, 0f, 180f };
            for (int i = 0; i < 4; i++)
            {
                GameObject point = Build.Obj("PlayerSpawn_" + i, manager, spots[i]);
                point.tag = "PlayerSpawnPoint";
                point.transform.localEulerAngles = new Vector3(0f, yaws[i], 0f);
            }
        }
    }
}
