/*
 * Runs the non-networked scenes one Game at a time (the AnimLogo intro, SplashScreen and
 * Presentation) and checks lights, material _Illum values, animations and level loads as game time
 * passes. Key taps one key and steps the world after each tap so every tap is read in its own
 * frames. Prez loads Presentation and lets its opening fade finish before the slide tests send
 * keys. Slide positions in the tests follow from counting arrow taps from slide 0, and Tab
 * switches between animated and instant slide moves.
 */
using UnityEngine;
using Xunit;

namespace Glow.Tests
{
    public class IntroTests
    {
        /// <summary>
        /// Each tap is followed by Run(0.05f), which is three 0.02 s frames (t = 0, 0.02, 0.04),
        /// before the next tap.
        /// </summary>
        static void Key(Game g, KeyCode k, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                g.world.input.TapKey(k);
                g.Run(0.05f);
            }
        }

        /// <summary>
        /// Reads _Illum from the material of the first Renderer in go or its children; the tests
        /// use it as a glow level.
        /// </summary>
        static float Illum(GameObject go) { return go.GetComponentInChildren<Renderer>().material.GetFloat("_Illum"); }

        /// <summary>
        /// The 3.5 s run lets the logo and camera light reach the levels PresentationSlidesMove
        /// asserts first.
        /// </summary>
        static Game Prez(out PrezCameraBehaviour prez)
        {
            Game g = new Game("Presentation");
            g.Run(3.5f);
            prez = g.Get<PrezCameraBehaviour>("PrezCamera");
            return g;
        }

        // The intro logo animation, then the splash screen; Escape quits.
        [Fact]
        public void IntroLogoAnimationLoadsSplashScreen()
        {
            using (Game g = new Game("AnimLogo"))
            {
                g.Run(0.1f);
                GameObject logo = g.Find("GlowLogo"), one = g.Find("CharacterOne"), two = g.Find("CharacterTwo");
                Assert.True(g.Get<AudioSource>("Main Camera").isPlaying);
                // By 2.6 s in, the ambient light and the second character's light have risen.
                g.Run(2.5f);
                Assert.True(g.Get<Light>("AmbientLight").intensity > 0.25f);
                Assert.True(two.GetComponentInChildren<Light>().intensity > 0.2f);
                // Once the railgun line shows, the first character is lit, and 0.1 s later the
                // explosion light is on.
                Assert.True(Game.RunUntil(() => g.Get<LineRenderer>("RailgunProjectile").enabled, 3, g));
                Assert.True(one.GetComponentInChildren<Light>().intensity > 0.9f && Illum(one) > 0.9f);
                g.Run(0.1f);
                Assert.True(g.Get<Light>("ExplosionLight").enabled);
                Assert.True(Game.RunUntil(() => g.Find("DeadCharacter") != null, 3, g));
                Assert.True(Game.RunUntil(() => Illum(logo) > 1.4f, 5, g));
                Assert.Equal("AnimLogo", g.world.loadedLevelName);
                // Escape sets quitRequested, yet the scene still moves on to SplashScreen within 6
                // s.
                Key(g, KeyCode.Escape);
                Assert.True(g.world.quitRequested);
                Assert.True(Game.RunUntil(() => g.world.loadedLevelName == "SplashScreen", 6, g));
                Assert.NotNull(g.Find("SplashScreen"));
            }
        }

        // The splash texture fades in past 0.5, out below 0, then the menu loads.
        [Fact]
        public void SplashScreenFadesThenLoadsMenu()
        {
            using (Game g = new Game("SplashScreen"))
            {
                GUITexture tex = g.Get<GUITexture>("SplashScreen");
                g.Run(0.9f);
                // At 0.9 s the texture is still fully transparent.
                Assert.Equal(0f, tex.color.a);
                Assert.True(Game.RunUntil(() => tex.color.a > 0.5f, 5, g));
                Assert.Equal("SplashScreen", g.world.loadedLevelName);
                Assert.True(Game.RunUntil(() => g.world.loadedLevelName == "MenuScene", 6, g));
                // The texture found before the load is read afterwards, and its alpha is negative
                // by then.
                Assert.True(tex.color.a < 0);
                Assert.NotNull(g.Find("MultiplayerManager"));
            }
        }

        // Logo and camera light fade in; slides move with and without Tab; slide lights; Backspace; Escape.
        [Fact]
        public void PresentationSlidesMove()
        {
            PrezCameraBehaviour prez;
            using (Game g = Prez(out prez))
            {
                Assert.True(Illum(prez.GlowLogo) > 0.9f);
                Assert.True(g.Get<Light>("CameraLight").intensity > 0.55f);
                // In the default animated mode one Right raises the counter to 1 and plays
                // Slide_00_to_01; its character light is up 3.2 s later.
                Key(g, KeyCode.RightArrow);
                Assert.Equal(1, prez.slideCounter);
                Assert.True(prez.animation.IsPlaying("Slide_00_to_01"));
                g.Run(3.2f);
                Assert.True(prez.CharacterEquipe.GetComponentInChildren<Light>().intensity > 0.7f);
                // After Tab, Right jumps straight to slide 2: no animation plays, the camera sits
                // exactly at cameraPositions[2], and the previous slide's character is hidden with
                // its light at 0.
                Key(g, KeyCode.Tab);
                Key(g, KeyCode.RightArrow);
                Assert.Equal(2, prez.slideCounter);
                Assert.False(prez.animation.isPlaying);
                Assert.Equal(prez.cameraPositions[2].position, prez.transform.position);
                Assert.True(prez.cameraPositions[2].GetComponentInChildren<MeshRenderer>().enabled);
                Assert.False(prez.CharacterEquipe.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
                Assert.Equal(0f, prez.CharacterEquipe.GetComponentInChildren<Light>().intensity);
                // Twelve more taps reach slide 14, whose light is at full intensity 1.
                Key(g, KeyCode.RightArrow, 12);
                Assert.Equal(1f, prez.universGraphiqueLight.intensity);
                Key(g, KeyCode.RightArrow, 4);
                Light avatar = prez.AvatarCharacter.GetComponentInChildren<Light>();
                Assert.False(avatar.enabled);
                // Slide 18 has the avatar light off; one Left back to 17 turns it on.
                Key(g, KeyCode.LeftArrow);
                Assert.Equal(17, prez.slideCounter);
                Assert.True(avatar.enabled);
                // Up and Down fade the avatar's light and _Illum toward 2 and toward 0 over about
                // 2 s.
                Key(g, KeyCode.UpArrow);
                g.Run(2.1f);
                Assert.True(avatar.intensity > 1.9f && Illum(prez.AvatarCharacter) > 1.9f);
                Key(g, KeyCode.DownArrow);
                g.Run(2.1f);
                Assert.True(avatar.intensity < 0.1f && Illum(prez.AvatarCharacter) < 0.1f);
                // Backspace returns to slide 0 with the camera at its first position, the logo
                // shown and the avatar hidden.
                Key(g, KeyCode.Backspace);
                Assert.Equal(0, prez.slideCounter);
                Assert.Equal(prez.cameraPositions[0].position, prez.transform.position);
                Assert.True(prez.GlowLogo.renderer.enabled);
                Assert.False(prez.AvatarCharacter.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
                Key(g, KeyCode.Escape);
                Assert.True(g.world.quitRequested);
            }
        }

        // Space demos on slides 7, 8 and 10; the pitch on slide 4; the universe on 14 and 15.
        [Fact]
        public void PresentationAnimationsPlay()
        {
            PrezCameraBehaviour prez;
            using (Game g = Prez(out prez))
            {
                GUITexture bar = g.Get<GUITexture>("EnergyBar");
                // Tab makes the moves instant, so seven taps land on slide 7 at once.
                Key(g, KeyCode.Tab);
                Key(g, KeyCode.RightArrow, 7);
                Key(g, KeyCode.Space);
                g.Run(2.5f);
                Assert.True(prez.Character_Illum.GetComponentInChildren<Light>().intensity > 0.7f);
                // The bar texture's name carries a number from its eleventh character on, which
                // must be at least 9.
                Assert.True(bar.enabled && int.Parse(bar.texture.name.Substring(10)) >= 9);
                g.Run(3f);
                // On slide 8 Space fires the railgun: the character is hidden while DeadCharacter
                // exists and shown again once it is removed.
                Key(g, KeyCode.RightArrow);
                Key(g, KeyCode.Space);
                LineRenderer laser = prez.Character_RailGunOneProjectile.GetComponent<LineRenderer>();
                Assert.True(Game.RunUntil(() => laser.enabled, 3, g));
                Assert.True(Game.RunUntil(() => g.Find("DeadCharacter") != null, 2, g));
                Assert.False(prez.Character_RailGunOne.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
                Assert.True(Game.RunUntil(() => g.Find("DeadCharacter") == null, 8, g));
                Assert.True(prez.Character_RailGunOne.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
                Key(g, KeyCode.RightArrow, 2);
                Key(g, KeyCode.Space);
                // The second AudioSource on the camera plays in the slide 10 demo; 7 s later the
                // energy bar reads 0.5.
                AudioSource cloak = prez.GetComponents<AudioSource>()[1];
                Assert.True(Game.RunUntil(() => cloak.isPlaying, 3, g));
                g.Run(7f);
                Assert.Equal(0.5f, g.Get<EnergyBar>("EnergyBar").actualEnergy);
                // Seven Lefts from 10 reach 3; Tab restores animated moves, so Right to 4 plays
                // Slide_03_to_04 and the shooting scene.
                Key(g, KeyCode.LeftArrow, 7);
                Key(g, KeyCode.Tab);
                Key(g, KeyCode.RightArrow);
                Assert.True(prez.animation.IsPlaying("Slide_03_to_04"));
                Assert.True(Game.RunUntil(() => g.Find("DeadCharacter") != null, 5, g));
                Assert.True(prez.ShooterThree.GetComponentInChildren<LineRenderer>().enabled);
                // Instant moves from 4 to 13, then animated again for 13 to 14, where the universe
                // light rises; slide 15 fades it and sets the runner moving with its light up.
                Key(g, KeyCode.Tab);
                Key(g, KeyCode.RightArrow, 9);
                Key(g, KeyCode.Tab);
                Key(g, KeyCode.RightArrow);
                g.Run(5.2f);
                Assert.True(prez.universGraphiqueLight.intensity > 0.9f);
                Key(g, KeyCode.RightArrow);
                g.Run(2.5f);
                Assert.True(prez.universGraphiqueLight.intensity < 0.1f);
                Vector3 start = prez.universRunner.transform.position;
                g.Run(1.5f);
                Assert.True(prez.universRunner.GetComponentInChildren<Light>().intensity > 0.3f);
                Assert.NotEqual(start, prez.universRunner.transform.position);
            }
        }

        // Faults: the slide counter stays within its ends, and keys are ignored while a demo plays or off their slide.
        [Fact]
        public void SlideKeysRespectBoundsAndPlayingDemos()
        {
            PrezCameraBehaviour prez;
            using (Game g = Prez(out prez))
            {
                // On slide 0, Left keeps the counter at 0, Up leaves the avatar light at 0, and
                // Space shows no energy bar.
                Key(g, KeyCode.LeftArrow);
                Key(g, KeyCode.UpArrow);
                g.Run(2f);
                Assert.Equal(0, prez.slideCounter);
                Assert.Equal(0f, prez.AvatarCharacter.GetComponentInChildren<Light>().intensity);
                Key(g, KeyCode.Space);
                Assert.False(g.Get<GUITexture>("EnergyBar").enabled);
                Key(g, KeyCode.Tab);
                Key(g, KeyCode.RightArrow, 7);
                Key(g, KeyCode.Space);
                g.Run(1f);
                // While the slide 7 demo plays, Space, Right and Left are ignored, so the counter
                // stays 7.
                Key(g, KeyCode.Space);
                Key(g, KeyCode.RightArrow);
                Key(g, KeyCode.LeftArrow);
                Assert.Equal(7, prez.slideCounter);
                g.Run(4f);
                Assert.Equal(0f, prez.Character_Illum.GetComponentInChildren<Light>().intensity);
                Assert.False(g.Get<GUITexture>("EnergyBar").enabled);
                // Fifteen taps from 7 would make 22, but the counter stops at its upper end, 21.
                Key(g, KeyCode.RightArrow, 15);
                Assert.Equal(21, prez.slideCounter);
                Key(g, KeyCode.Tab);
                // With animated moves back on, Right at slide 21 neither moves the counter nor
                // starts an animation.
                Key(g, KeyCode.RightArrow);
                Assert.Equal(21, prez.slideCounter);
                Assert.False(prez.animation.isPlaying);
            }
        }
    }
}
