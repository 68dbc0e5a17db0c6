/*
 * Tests a spawned player's movement, look, gamepad input, glow and charge, railgun, cloak,
 * animators and sounds over a server and two clients built by Lan. Alice is clients[0]; her
 * client's transforms and values are often compared with her copies on the server and on Bob's
 * client, clients[1]. Sounds returns the AudioSources of Alice's SoundEmitter in component order.
 * Every asserted index therefore depends on that order: 2, 4, 13, 14, 15, 17 and 18, plus 5 to 12
 * for footsteps. Between and Steps give finer timing than lan.Run. GamepadPlays plugs in the
 * GamePad through static calls and unplugs it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

namespace Glow.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Reads the array from the given peer's copy of Alice.
        /// </summary>
        static AudioSource[] Sounds(Game g) { return g.Find("Alice/SoundEmitter").GetComponents<AudioSource>(); }

        /// <summary>
        /// Sets one named input of player one's pad.
        /// </summary>
        static void Pad(string field, float v) { GamePad.Set(PlayerIndex.One, field, v); }

        /// <summary>
        /// Steps only the server and Bob's client, in 0.0005 s slices up to 30 times (15 ms in
        /// all), and stops as soon as seen holds. Alice's own world does not run, so this catches a
        /// short-lived animator bool arriving on a peer.
        /// </summary>
        static bool Between(Lan lan, Func<bool> seen)
        {
            for (int i = 0; i < 30; i++)
            {
                lan.server.world.Step(0.0005f);
                lan.clients[1].world.Step(0.0005f);
                if (seen())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Watches sources 5 to 12 frame by frame and records index i (0 to 7) for each one whose
        /// playCount rose. The list keeps the order of play, ascending within a frame.
        /// </summary>
        static List<int> Steps(Lan lan, AudioSource[] s, float seconds)
        {
            var steps = new List<int>();
            // The baseline is taken before the first frame, so plays from before the call are not
            // counted.
            int[] before = s.Skip(5).Take(8).Select(a => a.playCount).ToArray();
            for (float t = 0; t < seconds; t += Game.Frame)
            {
                lan.Run(Game.Frame);
                for (int i = 0; i < 8; i++)
                    if (s[5 + i].playCount > before[i])
                        steps.Add(i);
                before = s.Skip(5).Take(8).Select(a => a.playCount).ToArray();
            }
            return steps;
        }

        [Fact]
        public void MoveAndLook()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                InputState input = a.world.input;
                Transform me = a.Find("Alice").transform, cam = a.Find("Alice/PlayerCamera").transform;
                // seen holds Alice's copies on the server and on Bob's client.
                Transform[] seen = { lan.server.Find("Alice").transform, lan.clients[1].Find("Alice").transform };
                Assert.True(a.world.screen.lockCursor);
                Vector3 start = me.position;
                // Mouse Y is held for a single frame only. The pitch ends in 300 to 359.5, i.e.
                // tilted up, while one second of forward movement takes Alice 4 to 6 units along
                // +x.
                input.SetAxis("Vertical", 1);
                input.SetAxis("Mouse Y", 1);
                lan.Run(Game.Frame);
                input.SetAxis("Mouse Y", 0);
                lan.Run(1f);
                input.SetAxis("Vertical", 0);
                Assert.InRange(me.position.x - start.x, 4f, 6f);
                Assert.InRange(cam.localEulerAngles.x, 300f, 359.5f);
                input.SetAxis("Mouse X", 1);
                lan.Run(0.1f);
                input.SetAxis("Mouse X", 0);
                lan.Run(0.5f);
                // A 0.1 s turn raises her yaw past 91. Half a second later both copies match her
                // position and rotation exactly.
                Assert.True(me.eulerAngles.y > 91f);
                Assert.All(seen, t => Assert.True(t.position == me.position && t.rotation == me.rotation));

                // The jump must lift every copy above 0.5 within a second, and Alice lands below
                // 0.01 after 1.5 s more.
                input.TapButton("Jump");
                Assert.True(lan.RunUntil(() => me.position.y > 0.5f && seen.All(t => t.position.y > 0.5f), 1));
                lan.Run(1.5f);
                Assert.True(me.position.y < 0.01f);

                // Crouching lowers the camera to 0.3 and the capsule to 1.5 on all three copies,
                // and walking covers only 2 to 3 units a second. Releasing restores 1 and 2.
                input.HoldButton("Crouch (Hold)");
                lan.Run(0.5f);
                Assert.Equal(0.3f, cam.localPosition.y, 3);
                Assert.All(seen.Append(me), t => Assert.Equal(1.5f, t.GetComponent<CapsuleCollider>().height));
                start = me.position;
                input.SetAxis("Vertical", 1);
                lan.Run(1f);
                Assert.InRange((me.position - start).magnitude, 2f, 3f);
                input.ReleaseButton("Crouch (Hold)");
                lan.Run(0.5f);
                Assert.Equal(1f, cam.localPosition.y, 3);
                Assert.All(seen.Append(me), t => Assert.Equal(2f, t.GetComponent<CapsuleCollider>().height));
            }
        }

        [Fact]
        public void GamepadPlays()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                lan.clients[1].world.input.TapKey(KeyCode.Escape);
                lan.Run(0.2f);
                Transform me = a.Find("Alice").transform, cam = a.Find("Alice/PlayerCamera").transform;
                RailGunWeapon gun = me.GetComponent<RailGunWeapon>();
                Vector3 start = me.position;
                // The finally block unplugs the pad even when an assertion fails.
                GamePad.Plug(PlayerIndex.One);
                try
                {
                    // The left stick walks while the right stick turns and tilts for 0.1 s, with
                    // the same results as the mouse test.
                    Pad("LeftY", 1);
                    Pad("RightX", 1);
                    Pad("RightY", 1);
                    lan.Run(0.1f);
                    Pad("RightX", 0);
                    Pad("RightY", 0);
                    lan.Run(0.4f);
                    Pad("LeftY", 0);
                    Assert.True((me.position - start).magnitude > 2f);
                    Assert.True(me.eulerAngles.y > 91f);
                    Assert.InRange(cam.localEulerAngles.x, 300f, 359.5f);

                    Pad("A", 1);
                    Assert.True(lan.RunUntil(() => me.position.y > 0.5f, 1));
                    Pad("A", 0);
                    lan.Run(1.5f);
                    // B is held for two frames and then released, yet the capsule stays at 1.5,
                    // unlike the held crouch key.
                    Pad("B", 1);
                    lan.Run(Game.Frame);
                    lan.Run(Game.Frame);
                    Pad("B", 0);
                    lan.Run(0.5f);
                    Assert.Equal(1.5f, me.GetComponent<CapsuleCollider>().height);

                    // RightShoulder fills the charge to 1. LeftTrigger then cloaks without sound
                    // 17, which the failed cloak in UnchargedShotAndCloakOnlyFail plays.
                    Pad("RightShoulder", 1);
                    lan.Run(0.1f);
                    Pad("RightShoulder", 0);
                    Assert.Equal(1f, gun.chargedAmount);
                    Pad("LeftTrigger", 1);
                    lan.Run(0.1f);
                    Pad("LeftTrigger", 0);
                    Assert.True(me.GetComponent<CloakWeapon>().isCloaked);
                    Assert.Equal(0, Sounds(a)[17].playCount);

                    // After recharging, RightTrigger fires a real shot: shotsFired is 1, sound 2
                    // stays silent, and vibration channel 1 is 0.5 and back to 0 after 0.6 s.
                    Pad("RightShoulder", 1);
                    lan.Run(0.1f);
                    Pad("RightShoulder", 0);
                    Pad("RightTrigger", 1);
                    lan.Run(0.1f);
                    Pad("RightTrigger", 0);
                    Assert.Equal(1f, a.Players.shotsFired);
                    Assert.Equal(0, Sounds(a)[2].playCount);
                    Assert.Equal(0.5f, GamePad.GetVibration(PlayerIndex.One)[1]);
                    lan.Run(0.6f);
                    Assert.Equal(0f, GamePad.GetVibration(PlayerIndex.One)[1]);
                }
                finally
                {
                    GamePad.Unplug(PlayerIndex.One);
                }
            }
        }

        [Fact]
        public void MovingGlowsAndCharges()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                // Alice's light is read on all three peers, and her skin material on Bob's client.
                Light[] lights = lan.All.Select(g => g.Get<Light>("Alice/PlayerLight")).ToArray();
                Material skin = lan.clients[1].Get<SkinnedMeshRenderer>("Alice/Character/perso").material;
                RailGunWeapon gun = a.Get<RailGunWeapon>("Alice");
                GUITexture bar = a.Get<GUITexture>("Energy Bar(Clone)");
                // After 2 s of walking the lights and skin glow and the charge is partial. The
                // charge must reach exactly 1 within 5 s more, when the bar shows EnergyBar_16.
                a.world.input.SetAxis("Vertical", 1);
                lan.Run(2f);
                Assert.All(lights, l => Assert.True(l.intensity > 0.2f));
                Assert.True(skin.GetFloat("_Illum") > 0.2f);
                Assert.InRange(gun.chargedAmount, 0.05f, 0.9f);
                Assert.True(a.Players.timeSpentTurnedOff > 1f);
                Assert.True(lan.RunUntil(() => gun.chargedAmount == 1f, 5));
                lan.Run(0.1f);
                Assert.Equal("EnergyBar_16", bar.texture.name);

                // Standing still turns the lights and glow to 0 within 1.5 s. The full charge then
                // holds for 3 s, drains below 0.1 within 5 s more, and the bar shows EnergyBar_0.
                a.world.input.SetAxis("Vertical", 0);
                lan.Run(1.5f);
                Assert.All(lights, l => Assert.Equal(0f, l.intensity));
                Assert.Equal(0f, skin.GetFloat("_Illum"));
                lan.Run(3f);
                Assert.Equal(1f, gun.chargedAmount);
                Assert.True(lan.RunUntil(() => gun.chargedAmount < 0.1f, 5));
                lan.Run(0.1f);
                Assert.Equal("EnergyBar_0", bar.texture.name);
            }
        }

        [Fact]
        public void ChargedRailgunKills()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                // The charged shot plays sound 4, enables the overheating plane, cuts speed below
                // 1 and counts one shot.
                a.world.input.TapKey(KeyCode.I);
                lan.Run(0.1f);
                a.world.input.TapButton("Fire Weapon");
                lan.Run(0.1f);
                Assert.True(Sounds(a)[4].isPlaying);
                Assert.True(a.Get<MeshRenderer>("Alice/PlayerCamera/OverheatingPlane").enabled);
                Assert.True(a.Get<CharMovementController>("Alice").speed < 1f);
                Assert.Equal(1f, a.Players.shotsFired);
                // The expected impact is 0.5 units short of Bob's spawn x, at height 1.
                Vector3 hit = new Vector3(9.5f, 1f, 0f);
                Assert.True(lan.RunUntil(() => lan.All.All(g => g.Get<LineRenderer>("Alice/RailGunProjectile").enabled), 1));
                foreach (Game g in lan.All)
                {
                    Assert.True((g.Get<LineRenderer>("Alice/RailGunProjectile").GetPosition(1) - hit).magnitude < 0.01f);
                    GameObject boom = g.Find("Alice/RailGunExplosion");
                    Assert.True((boom.transform.position - hit).magnitude < 0.01f);
                    Assert.True(boom.GetComponent<ParticleSystem>().isPlaying && boom.audio.isPlaying);
                    Assert.True(g.Get<Light>("Alice/RailGunExplosion/ExplosionLight").enabled);
                    Assert.Equal(1, Sounds(g)[4].playCount);
                }
                // Bob must be gone on every peer within 3 s. Two seconds later the laser and the
                // overheating plane are off.
                Assert.True(lan.RunUntil(() => lan.All.All(g => g.Find("Bob") == null), 3));
                lan.Run(2f);
                Assert.False(a.Get<LineRenderer>("Alice/RailGunProjectile").enabled);
                Assert.False(a.Get<MeshRenderer>("Alice/PlayerCamera/OverheatingPlane").enabled);
            }
        }

        [Fact]
        public void ChargedCloakHides()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                Light[] lights = lan.All.Select(g => g.Get<Light>("Alice/PlayerLight")).ToArray();
                CharMovementController move = a.Get<CharMovementController>("Alice");
                CloakWeapon cloak = a.Get<CloakWeapon>("Alice");
                a.world.input.SetAxis("Vertical", 1);
                a.world.input.TapKey(KeyCode.I);
                lan.Run(1f);
                Assert.All(lights, l => Assert.True(l.intensity > 0.1f));
                a.world.input.TapButton("Use Tool");
                lan.Run(0.1f);
                Assert.True(cloak.isCloaked);
                Assert.Equal(0.1f, a.world.fogDensity);
                Assert.Equal(7.5f, move.speed);
                Assert.Equal(0.5f, a.Get<RailGunWeapon>("Alice").chargedAmount);
                Assert.True(Sounds(a)[18].isPlaying);
                Assert.True(lan.RunUntil(() => lights.All(l => l.intensity == 0f)
                    && Sounds(lan.server)[15].isPlaying && Sounds(lan.clients[1])[15].isPlaying, 1));
                // At 4.7 s into the cloak it still holds, the fog is thinning (0.01 to 0.099) and
                // the lights are off. By 5.2 s it has ended: speed is back to 5, the fog returns
                // to 0 within 3 s and the lights come back on.
                lan.Run(4.6f);
                Assert.True(cloak.isCloaked);
                Assert.InRange(a.world.fogDensity, 0.01f, 0.099f);
                Assert.All(lights, l => Assert.Equal(0f, l.intensity));
                lan.Run(0.5f);
                Assert.False(cloak.isCloaked);
                Assert.Equal(5f, move.speed);
                Assert.True(lan.RunUntil(() => a.world.fogDensity == 0f, 3));
                Assert.All(lights, l => Assert.True(l.intensity > 0f));
            }
        }

        [Fact]
        public void AnimatorsAndSoundsFollowThePlayer()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                InputState input = a.world.input;
                // bodies holds Alice's Animator on the server, on her client and on Bob's client.
                // peer is Bob's copy, and bodies[1] is Alice's own.
                Animator[] bodies = lan.All.Select(g => g.Get<Animator>("Alice/Character")).ToArray();
                Animator arms = a.Get<Animator>("Alice/PlayerCamera/ArmsPivot/Arms"), peer = bodies[2];
                AudioSource[] sounds = Sounds(a);
                input.SetAxis("Vertical", 1);
                // Two seconds of walking give 4 to 5 footsteps, all from sources 0 to 3 and never
                // the same one twice in a row.
                List<int> land = Steps(lan, sounds, 2f);
                Assert.All(bodies, b => Assert.Equal(1f, b.GetFloat("Vertical Axis")));
                Assert.Equal(1f, arms.GetFloat("Running"));
                Assert.InRange(land.Count, 4, 5);
                Assert.All(land, i => Assert.InRange(i, 0, 3));
                // Pairs each step with the one before it.
                Assert.All(land.Skip(1).Zip(land), p => Assert.NotEqual(p.First, p.Second));

                // After 6 s of strafing left the footsteps come from sources 4 to 7. Sound 14 must
                // start within 2 s after the strafe stops.
                input.SetAxis("Horizontal", -1);
                lan.Run(6f);
                List<int> water = Steps(lan, sounds, 1f);
                Assert.NotEmpty(water);
                Assert.All(water, i => Assert.InRange(i, 4, 7));
                input.SetAxis("Horizontal", 0);
                Assert.True(lan.RunUntil(() => sounds[14].isPlaying, 2));
                input.SetAxis("Vertical", 0);
                lan.Run(0.5f);

                // The Jump bool is set on Alice's own animator after one frame, and Between
                // catches it on Bob's copy.
                input.TapButton("Jump");
                lan.Run(Game.Frame);
                Assert.True(bodies[1].GetBool("Jump"));
                Assert.True(Between(lan, () => peer.GetBool("Jump")));
                lan.Run(1.5f);
                // Crouching sets the bool and halves animator speed on every copy; releasing
                // restores speed 1.
                input.HoldButton("Crouch (Hold)");
                lan.Run(0.2f);
                Assert.All(bodies, b => Assert.True(b.GetBool("Crouch") && b.speed == 0.5f));
                input.ReleaseButton("Crouch (Hold)");
                lan.Run(0.2f);
                Assert.All(bodies, b => Assert.True(!b.GetBool("Crouch") && b.speed == 1f));

                // Charging sets the arms' Charged bool and lowers ArmsPivot to -0.2. Firing sets
                // Shoot on Alice and on Bob's copy, slows every body's animator to 0.5 and plays
                // sound 4. Escape then stops every sound.
                input.TapKey(KeyCode.I);
                lan.Run(0.1f);
                Assert.True(arms.GetBool("Charged"));
                Assert.Equal(-0.2f, arms.transform.parent.localPosition.y);
                input.TapButton("Fire Weapon");
                lan.Run(Game.Frame);
                Assert.True(arms.GetBool("Shoot"));
                Assert.True(Between(lan, () => peer.GetBool("Shoot")));
                lan.Run(0.1f);
                Assert.All(bodies, b => Assert.Equal(0.5f, b.speed));
                Assert.True(sounds[4].isPlaying);
                input.TapKey(KeyCode.Escape);
                lan.Run(0.1f);
                Assert.All(sounds, s => Assert.False(s.isPlaying));
            }
        }

        [Fact]
        public void FirstMovesArrivingWithTheSpawnReachThePeer()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                // Spawns without JoinAndSpawn, waiting only until Alice's client has her player.
                Game a = lan.clients[0];
                foreach (Game c in lan.clients)
                {
                    c.Click("Join Game");
                }
                Assert.True(lan.RunUntil(() => a.Find("Alice") != null, 20));
                // the server misses Alice's next frames, then gets her new player and its first moves at once
                a.world.input.SetAxis("Vertical", 1);
                // Only Alice's world runs for two frames. The server's single step then gets her
                // new player and its first moves together, and the animator must still show the
                // move.
                a.Run(2 * Game.Frame);
                lan.server.world.Step(Game.Frame);
                Assert.Equal(1f, lan.server.Get<Animator>("Alice/Character").GetFloat("Vertical Axis"));
                Assert.False(lan.server.Logged("Exception"));
            }
        }

        [Fact]
        public void UnchargedShotAndCloakOnlyFail()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                // An uncharged shot plays sound 2, not 4, shows no laser and counts no shot. An
                // uncharged Use Tool plays sound 17 once, does not cloak and leaves the fog
                // unchanged. Bob survives, and sound 15 never plays on his client.
                float fog = a.world.fogDensity;
                a.world.input.TapButton("Fire Weapon");
                lan.Run(0.1f);
                Assert.True(Sounds(a)[2].isPlaying);
                Assert.False(Sounds(a)[4].isPlaying);
                Assert.False(a.Get<LineRenderer>("Alice/RailGunProjectile").enabled);
                Assert.Equal(0f, a.Players.shotsFired);
                a.world.input.TapButton("Use Tool");
                lan.Run(1f);
                Assert.Equal(1, Sounds(a)[17].playCount);
                Assert.False(a.Get<CloakWeapon>("Alice").isCloaked);
                Assert.Equal(fog, a.world.fogDensity);
                Assert.All(lan.All, g => Assert.NotNull(g.Find("Bob")));
                Assert.Equal(0, Sounds(lan.clients[1])[15].playCount);
            }
        }

        [Fact]
        public void MissedShotEndsTheLaserAlongTheAim()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                Transform cam = a.Find("Alice/PlayerCamera").transform;
                // Two seconds of Mouse Y tilt the camera fully up. The laser's end must lie within
                // 1 degree of the aim and above y 100.
                a.world.input.SetAxis("Mouse Y", 1);
                lan.Run(2f);
                a.world.input.SetAxis("Mouse Y", 0);
                a.world.input.TapKey(KeyCode.I);
                lan.Run(0.1f);
                a.world.input.TapButton("Fire Weapon");
                Assert.True(lan.RunUntil(() => lan.All.All(g => g.Get<LineRenderer>("Alice/RailGunProjectile").enabled), 1));
                foreach (Game g in lan.All)
                {
                    Vector3 end = g.Get<LineRenderer>("Alice/RailGunProjectile").GetPosition(1);
                    Assert.True(Vector3.Angle(end - cam.position, cam.forward) < 1f && end.y > 100f);
                }
            }
        }

        [Fact]
        public void DrainStartsAfreshEachTimeThePlayerStops()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                RailGunWeapon gun = a.Get<RailGunWeapon>("Alice");
                a.world.input.TapKey(KeyCode.I);
                lan.Run(6.5f);
                float first = gun.chargedAmount;
                Assert.InRange(first, 0.1f, 0.9f);
                a.world.input.SetAxis("Vertical", 1);
                lan.Run(0.3f);
                a.world.input.SetAxis("Vertical", 0);
                a.world.input.TapKey(KeyCode.I);
                lan.Run(6.5f);
                Assert.InRange(gun.chargedAmount, first - 0.05f, first + 0.05f);
            }
        }

        [Fact]
        public void JumpOnceASecond()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                AudioSource jump = Sounds(a)[13];
                // A tap 0.4 s after the jump is ignored; one 1.2 s after it plays.
                a.world.input.TapButton("Jump");
                lan.Run(0.4f);
                a.world.input.TapButton("Jump");
                lan.Run(0.4f);
                Assert.Equal(1, jump.playCount);
                lan.Run(0.4f);
                a.world.input.TapButton("Jump");
                lan.Run(0.1f);
                Assert.Equal(2, jump.playCount);
            }
        }

        [Fact]
        public void CameraTiltStopsAtSixty()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                Transform cam = a.Find("Alice/PlayerCamera").transform;
                a.world.input.SetAxis("Mouse Y", 1);
                lan.Run(2f);
                // Tilting up stops at 300, i.e. -60 degrees, and tilting down stops at 60.
                Assert.Equal(300f, cam.localEulerAngles.x, 0.01f);
                a.world.input.SetAxis("Mouse Y", -1);
                lan.Run(4f);
                Assert.Equal(60f, cam.localEulerAngles.x, 0.01f);
            }
        }

        [Fact]
        public void NoChargeWhileCursorFree()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                RailGunWeapon gun = a.Get<RailGunWeapon>("Alice");
                a.world.input.SetAxis("Vertical", 1);
                lan.Run(2f);
                // Once Escape frees the cursor, the charge stays exactly at its value through a
                // further second of walking.
                a.world.input.TapKey(KeyCode.Escape);
                Assert.True(lan.RunUntil(() => !a.world.screen.lockCursor, 1));
                float charge = gun.chargedAmount;
                Assert.True(charge > 0f);
                lan.Run(1f);
                Assert.Equal(charge, gun.chargedAmount);
            }
        }
    }
}
