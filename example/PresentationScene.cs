// The Presentation scene: the slide camera (PrezCameraBehaviour) and 22 slides with the demo
// characters, lights and energy bar its animations drive, built from placeholder assets.
using UnityEngine;
using B = GlowHost.Build;

namespace GlowHost
{
    public static class PresentationScene
    {
        public static void Build()
        {
            // This is the same per-world dying prefab that AnimLogo uses; if it already exists, it
            // is returned rather than built again.
            GameObject dying = IntroScenes.DyingPrefab();
            GameObject slidesRoot = B.Obj("PresentationSlides");
            Transform[] slides = new Transform[22];
            for (int i = 0; i < slides.Length; i++)
            {
                // Slides are 30 apart along x, so slide 21 sits at x = 630; each slide's screen is
                // 12 units in front of its root and uses material Slide_00 to Slide_21.
                GameObject s = B.Obj("Slide_" + i.ToString("00"), slidesRoot, new Vector3(30f * i, 0f, 0f));
                B.Mesh(B.Obj("SlideScreen", s, new Vector3(0f, 0f, 12f)), "Slide_" + i.ToString("00"));
                slides[i] = s.transform;
            }

            GameObject cam = B.Obj("PrezCamera");
            cam.tag = "MainCamera";
            Camera camera = B.Add<Camera>(cam);
            B.Add<AudioListener>(cam);
            B.Add<GUILayer>(cam);
            B.Light(B.Obj("CameraLight", cam), 0f, 30f);
            B.Sound(cam, "PrezAmbiance", 180f).loop = true;
            B.Sound(cam, "CloakSound", 2f);
            Animation anim = B.Add<Animation>(cam);
            anim.playAutomatically = false;
            // There are 21 transitions, and clip i moves from slide i to slide i+1; for example,
            // the last one is Slide_20_to_21. Each lasts 2 s.
            AnimationClip[] transitions = new AnimationClip[slides.Length - 1];
            for (int i = 0; i < transitions.Length; i++)
            {
                transitions[i] = B.Clip("Slide_" + i.ToString("00") + "_to_" + (i + 1).ToString("00"), 2f);
                anim.AddClip(transitions[i]);
            }
            // This 3 s clip is both added to the camera's Animation and kept for
            // PrezCameraBehaviour.
            AnimationClip glowToPrototype = B.Clip("Glow_to_Prototype", 3f);
            anim.AddClip(glowToPrototype);
            PrezCameraBehaviour prez = B.Add<PrezCameraBehaviour>(cam);

            // slide 0: the logos
            GameObject logo = B.Obj("GlowLogo", slides[0].gameObject, new Vector3(0f, 2f, 10f));
            B.Mesh(logo, "GlowLogo");
            GameObject fenverio = B.Obj("FenverioLogo", slides[0].gameObject, new Vector3(0f, -2f, 10f));
            foreach (string part in new[] { "Fenverio_Mark", "Fenverio_Text", "Fenverio_Studio" })
            {
                // Each of the three logo parts gets a mesh whose material has the part's own name.
                B.Mesh(B.Obj(part, fenverio), part);
            }
            // slide 1: the team; slide 4: the pitch (a runner shot by three shooters)
            GameObject equipe = IntroScenes.Character("CharacterEquipe", slides[1].gameObject, new Vector3(0f, 0f, 8f), true);
            GameObject pitch = slides[4].gameObject;
            GameObject runner = IntroScenes.Character("Runner", pitch, new Vector3(-4f, 0f, 6f), true);
            GameObject[] shooters = new GameObject[3];
            GameObject[] targets = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                string n = new[] { "One", "Two", "Three" }[i];
                // The shooters stand at x = 6 and z = 4, 7 and 10, turned to face -x towards the
                // runner's side. Their targets sit at x = -4, y = 1.5 and z = 8, 11 and 14, four
                // units further along z than their shooters.
                shooters[i] = IntroScenes.Character("Shooter" + n, pitch, new Vector3(6f, 0f, 4f + 3f * i), true);
                shooters[i].transform.localEulerAngles = new Vector3(0f, -90f, 0f);
                // The returned laser is not stored; it stays under its shooter as
                // "Shooter…Projectile".
                IntroScenes.Projectile("Shooter" + n + "Projectile", shooters[i], shooters[i].transform.Find("RightHand"), camera);
                targets[i] = B.Obj("Shooter" + n + "Target", pitch, new Vector3(-4f, 1.5f, 8f + 3f * i));
            }
            // slides 7, 8 and 10: illumination, railgun duel and cloak demos
            GameObject illum = IntroScenes.Character("Character_Illum", slides[7].gameObject, new Vector3(-5f, 0f, 8f), true);
            GameObject railOne = IntroScenes.Character("Character_RailGunOne", slides[8].gameObject, new Vector3(-6f, 0f, 8f), true);
            GameObject railTwo = IntroScenes.Character("Character_RailGunTwo", slides[8].gameObject, new Vector3(6f, 0f, 4f), true);
            railOne.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            // The two duellists face each other across x = -6 and x = 6, 4 units apart in z.
            railTwo.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            // This laser is parented to railTwo and uses railTwo's RightHand as both hands.
            Transform railProjectile = IntroScenes.Projectile("Character_RailGunOneProjectile", railTwo,
                railTwo.transform.Find("RightHand"), camera);
            GameObject cloak = IntroScenes.Character("Character_Cloak", slides[10].gameObject, new Vector3(-5f, 0f, 8f), true);
            // slides 11-12: the prototype; 14-15: the graphic universe; 17: the avatar; 21: thanks
            GameObject protoLight = B.Obj("PrototypeLight", slides[11].gameObject, new Vector3(0f, 5f, 8f));
            GameObject prototype = B.Obj("Prototype", slides[12].gameObject, new Vector3(0f, 0f, 10f));
            B.Mesh(prototype, "Prototype");
            B.Mesh(B.Obj("PrototypeChar", slides[12].gameObject, new Vector3(2f, 0f, 8f)), "PrototypeChar");
            GameObject universLight = B.Obj("UniversGraphiqueLight", slides[14].gameObject, new Vector3(0f, 5f, 8f));
            GameObject universRunner = IntroScenes.Character("UniversRunner", slides[15].gameObject, new Vector3(-8f, 0f, 8f), true);
            universRunner.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            GameObject avatar = IntroScenes.Character("AvatarCharacter", slides[17].gameObject, new Vector3(0f, 0f, 6f), false);
            GameObject merci = B.Obj("Merci", slides[21].gameObject, new Vector3(0f, 0f, 10f));
            B.Mesh(merci, "Merci");

            GameObject energy = B.Obj("EnergyBar", null, new Vector3(0.1f, 0.1f, 0f));
            B.Add<GUITexture>(energy);
            EnergyBar bar = B.Add<EnergyBar>(energy);
            bar.eneryBarTextures = new Texture[17];
            for (int i = 0; i < 17; i++)
            {
                // These textures are named EnergyBar_00 to EnergyBar_16, since "00" pads to two
                // digits.
                bar.eneryBarTextures[i] = B.Tex("EnergyBar_" + i.ToString("00"), 256, 32);
            }
            // kept across loads; the menu's copy (with skipToPrototype set) wins when it exists
            if (GameObject.Find("SkipToProtoypeSlide") == null)
            {
                B.Add<SkipToProtoypeScript>(B.Obj("SkipToProtoypeSlide"));
            }

            // The camera starts at slide 0's root, at the origin with no rotation, looking along
            // +z at that slide's screen.
            cam.transform.position = slides[0].position;
            cam.transform.rotation = slides[0].rotation;
            prez.cameraPositions = slides;
            prez.PresentationSlides = slidesRoot;
            prez.GlowLogo = logo;
            prez.FenverioLogo = fenverio;
            prez.transitionAnimations = transitions;
            prez.DyingCharacter = dying;
            prez.Character_Illum = illum;
            prez.Character_RailGunOneProjectile = railProjectile;
            prez.Character_RailGunOne = railOne;
            prez.Character_RailGunTwo = railTwo;
            prez.Character_Cloak = cloak;
            prez.AvatarCharacter = avatar;
            prez.EnergyBar = energy;
            // Lights are added here with intensity 0 and range 40, on the objects made for slides
            // 14 and 11.
            prez.universGraphiqueLight = B.Light(universLight, 0f, 40f);
            prez.prototypeLight = B.Light(protoLight, 0f, 40f);
            prez.Merci = merci;
            prez.CharacterEquipe = equipe;
            prez.Runner = runner;
            prez.ShooterOne = shooters[0];
            prez.ShooterOneTarget = targets[0];
            prez.ShooterTwo = shooters[1];
            prez.ShooterTwoTarget = targets[1];
            prez.ShooterThree = shooters[2];
            prez.ShooterThreeTarget = targets[2];
            prez.universRunner = universRunner;
            prez.Prototype = prototype;
            prez.glowToPrototype = glowToPrototype;
        }
    }
}
