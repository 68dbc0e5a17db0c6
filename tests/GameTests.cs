/*
 * Plays two-player LAN matches built by Lan through death, the pause and options windows, the HUD,
 * the score tables, the bat trap and level mesh animation, asserting on each game's GUI lines,
 * scene objects and world state. Press and Click act on one game and then step every game in the
 * lan together, so the server and the other client process the effect before the next assertion.
 * AliceShootsBob is the shared route to a kill. GameVariables.sensitivity is static and so
 * outlives a test; the test that changes it restores it in a finally block.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Glow.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Steps the whole lan for 0.1 s, which is five 0.02 s frames of every world, not just g's,
        /// so the key's networked result can reach the others.
        /// </summary>
        static void Press(Lan lan, Game g, KeyCode k)
        {
            g.world.input.TapKey(k);
            lan.Run(0.1f);
        }

        /// <summary>
        /// g.Click fails the test when nothing matches; nth picks among controls sharing one text,
        /// so 2 and 3 address the second and third "&lt;" or "&gt;" picker.
        /// </summary>
        static void Click(Lan lan, Game g, string text, int nth = 1)
        {
            g.Click(text, nth);
            lan.Run(0.1f);
        }

        /// <summary>
        /// Alice is clients[0]. The assertion passes only once no "Bob" object is left in any of
        /// the three worlds within 2 s.
        /// </summary>
        static void AliceShootsBob(Lan lan)
        {
            Press(lan, lan.clients[0], KeyCode.I);
            lan.clients[0].world.input.TapButton("Fire Weapon");
            Assert.True(lan.RunUntil(() => lan.All.All(g => g.Find("Bob") == null), 2), "Bob was not destroyed");
        }

        /// <summary>
        /// Gives degrees from 0 to 180: 0 when the from transform faces straight at the target, 180
        /// when the target is directly behind it.
        /// </summary>
        static float AngleTo(Transform from, Transform to)
        {
            return Vector3.Angle(from.forward, to.position - from.position);
        }

        // Death.
        [Fact]
        public void RailgunHitShattersTheVictimTurnsItsDeathCameraAndScoresTheKill()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game b = lan.clients[1];
                // Holding Mouse X for 0.6 s turns Bob's view before he dies; the death camera then
                // starts more than 60° off Alice, which is what makes the later check that it
                // turns toward her meaningful.
                b.world.input.SetAxis("Mouse X", 1f);
                lan.Run(0.6f);
                b.world.input.SetAxis("Mouse X", 0f);
                AliceShootsBob(lan);
                // Both are looked up in Bob's world, where his death camera was spawned as a
                // clone.
                Transform alice = b.Find("Alice").transform, cam = b.Find("DeathCamera(Clone)").transform;
                float before = AngleTo(cam, alice);
                // The dying body is checked right after Bob disappears; within 3 s it is replaced
                // in every world by DeadCharacter carrying the DeadCharBody tag.
                Assert.True(lan.All.All(g => g.Find("DyingCharacter(Clone)") != null));
                Assert.True(lan.RunUntil(() => lan.All.All(g => g.Find("DeadCharacter") != null), 3));
                Assert.True(lan.All.All(g => g.Find("DeadCharacter").tag == "DeadCharBody" && g.Find("DyingCharacter(Clone)") == null));
                lan.Run(2f);
                // Two seconds later the camera has swung from more than 60° to under 30° off
                // Alice.
                Assert.True(before > 60f && AngleTo(cam, alice) < 30f);
                // Once the camera is gone, one more 0.1 s step lets Bob's Join Game window return.
                Assert.True(lan.RunUntil(() => b.Find("DeathCamera(Clone)") == null, 2));
                lan.Run(0.1f);
                Assert.True(b.Shows("Join Game"));
                // Single also asserts that every player list holds exactly one Alice entry.
                Assert.True(lan.All.All(g => g.Players.PlayerList.Single(p => p.playerName == "Alice").playerKillScore == 1));
                Assert.True(lan.All.All(g => g.Shows("Alice >>> Bob")));
            }
        }

        // A player who dies with no recorded attacker still dies, its death camera
        // holding still, and the Join Game window returns.
        [Fact]
        public void DeathWithNoAttackerRunsItsCourse()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game b = lan.clients[1];
                // Set in Bob's world only; the next assertion checks that his death still reaches
                // the server and Alice within 2 s.
                b.Find("Bob/Health").GetComponent<CharHealthAndDamageController>().myMaxHealth = 0f;
                Assert.True(lan.RunUntil(() => lan.All.All(g => g.Find("Bob") == null), 2), "Bob was not destroyed");
                Assert.NotNull(b.Find("DeathCamera(Clone)"));
                Assert.True(lan.All.All(g => g.Shows("No One >>> Bob")));
                // The wait begins right at death, so it spans the camera's whole lifetime; the
                // railgun test's 2 s wait began about 5 s after death.
                Assert.True(lan.RunUntil(() => b.Find("DeathCamera(Clone)") == null, 6));
                lan.Run(0.1f);
                Assert.True(b.Shows("Join Game"));
            }
        }

        // Pause window and options.
        [Fact]
        public void EscapeOpensThePauseWindowWhoseOptionsSetSensitivityVolumeCrosshairAndGraphics()
        {
            // Saved before the Lan is built so the finally block restores it even if setup throws.
            float sensitivity = GameVariables.sensitivity;
            try
            {
                using (Lan lan = new Lan("Alice", "Bob"))
                {
                    lan.JoinAndSpawn();
                    Game a = lan.clients[0];
                    Press(lan, a, KeyCode.Escape);
                    Assert.True(a.Shows("Connected to Server: Server") && a.Shows("Ping: ") && a.Shows("button: Return to Game")
                        && a.Shows("button: Disconnect from Server"));
                    Click(lan, a, "Options");
                    // Queued values go to the slider with that index when it is next drawn: slider
                    // 1 sets sensitivity to 10 and slider 2 sets volume to 0.25, as checked below.
                    a.world.gui.QueueSlider(1, 10f);
                    a.world.gui.QueueSlider(2, 0.25f);
                    // The pickers start at their lowest entries (the bounds test shows "<" changes
                    // nothing), so one ">" on the first gives Crosshair_1, two on the second reach
                    // 1280 x 720 and one on the third reaches Fast.
                    Click(lan, a, ">");
                    Click(lan, a, "Fullscreen");
                    Click(lan, a, ">", 2);
                    Click(lan, a, ">", 2);
                    Click(lan, a, ">", 3);
                    Assert.Equal(10f, GameVariables.sensitivity);
                    Assert.Equal(0.25f, a.world.audioVolume);
                    Assert.True(a.Shows("box: Crosshair_1") && a.Shows("box: 1280 x 720") && a.Shows("box: Fast"));
                    // Fullscreen takes effect on the click, while the picked resolution waits: the
                    // width is still 1024 until Apply.
                    Assert.True(a.world.screen.fullScreen && a.world.screen.width == 1024);
                    Click(lan, a, "Apply graphical settings");
                    // Apply sets 1280 x 720 and quality level 1 for Fast, then hides itself
                    // because nothing is left pending.
                    Assert.True(a.world.screen.width == 1280 && a.world.screen.height == 720 && a.world.screen.qualityLevel == 1);
                    Assert.False(a.Shows("Apply graphical settings"));
                    Click(lan, a, "Return");
                    Click(lan, a, "Return to Game");
                    Assert.True(a.Shows("texture: Crosshair_1") && !a.Shows("Connected to Server"));
                }
            }
            finally
            {
                GameVariables.sensitivity = sensitivity;
            }
        }

        // No pause window before joining, while dead or on the server.
        [Fact]
        public void EscapeOpensNoPauseWindowBeforeJoiningWhileDeadOrOnTheServer()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                Game a = lan.clients[0], b = lan.clients[1];
                lan.Run(0.5f);
                // Escape is tapped on the server and both clients before anyone joins, and none of
                // them shows the pause window.
                foreach (Game g in lan.All)
                    g.world.input.TapKey(KeyCode.Escape);
                lan.Run(0.1f);
                Assert.DoesNotContain(lan.All, g => g.Shows("Return to Game"));
                Assert.True(a.Shows("Join Game"));
                lan.JoinAndSpawn();
                AliceShootsBob(lan);
                // Bob is dead here; neither the pause window nor the manager's disconnect flag
                // appears.
                Press(lan, b, KeyCode.Escape);
                Assert.False(b.Shows("Return to Game"));
                Assert.False(b.Manager.clientDiscWindowVisible);
            }
        }

        // The pickers stop at their bounds and Apply shows only after a change.
        [Fact]
        public void OptionPickersStopAtTheirBoundsAndApplyNeedsAChange()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                Press(lan, a, KeyCode.Escape);
                Click(lan, a, "Options");
                // "<" on each picker at its lowest entry changes nothing, so Apply stays hidden.
                Click(lan, a, "<");
                Click(lan, a, "<", 2);
                Click(lan, a, "<", 3);
                Assert.True(a.Shows("box: Crosshair_0") && a.Shows("box: 800 x 600") && a.Shows("box: Fastest"));
                Assert.False(a.Shows("Apply graphical settings"));
                // Four ">" clicks from Crosshair_0 stop at Crosshair_2. The crosshair needs no
                // Apply, and the screen keeps width 1024 and quality 5.
                for (int i = 0; i < 4; i++)
                    Click(lan, a, ">");
                Assert.True(a.Shows("box: Crosshair_2"));
                Assert.False(a.Shows("Apply graphical settings"));
                Assert.True(a.world.screen.width == 1024 && a.world.screen.qualityLevel == 5);
            }
        }

        // HUD.
        [Fact]
        public void CrosshairShowsWhileTheCursorIsLockedAndOtherPlayersCamerasAreOff()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                // Escape and Return each toggle the cursor lock and crosshair off, and a second
                // press restores them.
                Assert.True(a.world.screen.lockCursor && a.Shows("texture: Crosshair_0"));
                Press(lan, a, KeyCode.Escape);
                Assert.False(a.world.screen.lockCursor || a.Shows("texture: Crosshair"));
                Press(lan, a, KeyCode.Escape);
                Assert.True(a.world.screen.lockCursor && a.Shows("texture: Crosshair_0"));
                Press(lan, a, KeyCode.Return);
                Assert.False(a.world.screen.lockCursor || a.Shows("texture: Crosshair"));
                Press(lan, a, KeyCode.Return);
                Assert.True(a.world.screen.lockCursor);
                // In each client only the local player's PlayerCamera has its camera,
                // AudioListener and GUILayer enabled; the other player's copy has all three off.
                foreach (Game g in lan.clients)
                {
                    GameObject own = g.Find(g == a ? "Alice/PlayerCamera" : "Bob/PlayerCamera");
                    GameObject other = g.Find(g == a ? "Bob/PlayerCamera" : "Alice/PlayerCamera");
                    Assert.True(own.camera.enabled && own.GetComponent<AudioListener>().enabled && own.GetComponent<GUILayer>().enabled);
                    Assert.False(other.camera.enabled || other.GetComponent<AudioListener>().enabled || other.GetComponent<GUILayer>().enabled);
                }
            }
        }

        /// <summary>
        /// Finds the first GUI line "label: " + cells[0] at or after from, then requires the
        /// following lines to equal the labelled cells in order. It returns the index just past the
        /// row, so calls chain: a 3-cell row found at 10 returns 13, where the next Row begins its
        /// search.
        /// </summary>
        static int Row(Game g, int from, params string[] cells)
        {
            int i = g.world.gui.lines.IndexOf("label: " + cells[0], from);
            Assert.True(i >= 0, cells[0]);
            Assert.Equal(cells.Select(c => "label: " + c), g.world.gui.lines.Skip(i).Take(cells.Length));
            return i + cells.Length;
        }

        // Scores.
        [Fact]
        public void TabShowsPlayersSortedByKillsThenTheRoundStatsAndWallOfFame()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game b = lan.clients[1];
                AliceShootsBob(lan);
                b.world.input.HoldButton("Show Player Scores");
                lan.Run(0.5f);
                Assert.True(b.Shows("Round in Progress") && b.Shows("label: Kill Score"));
                // One call covers both rows, so Bob's row must follow Alice's directly: kills
                // sorted first, and 1 in Alice's third cell.
                Row(b, 0, "Alice", "0", "1", "Alive", "Bob", "0", "0", "Dead");
                // After release, the wall of fame appears within 8 s; five title labels are then
                // followed directly by Alice.
                b.world.input.ReleaseButton("Show Player Scores");
                Assert.True(lan.RunUntil(() => b.Shows("Last Round's Wall of Fame and Shame"), 8));
                lan.Run(0.5f);
                Row(b, 0, "Killer", "Sniper", "LightHouse", "Coward", "Assassin", "Alice");
                b.world.input.HoldButton("Show Player Scores");
                lan.Run(0.1f);
                Assert.True(b.Shows("Last Round's Player Statistics"));
                // The inner call checks Alice's round row and returns its end, so the statistics
                // row with 100.0% must come after it.
                Row(b, Row(b, 0, "Alice", "1", "1", "Dead"), "Alice", "1", "100.0%");
            }
        }

        // No score table while disconnected; before a round, its state.
        [Fact]
        public void ScoreTableNeedsAConnectionAndTellsARoundHasNotStarted()
        {
            // The menu game never connects and is not part of the lan, so it is stepped with the
            // lan's games through Game.Run instead of lan.Run.
            using (Lan lan = new Lan("Alice"))
            using (Game menu = new Game("MenuScene"))
            {
                foreach (Game g in new[] { lan.clients[0], menu })
                    g.world.input.HoldButton("Show Player Scores");
                Game.Run(0.2f, lan.server, lan.clients[0], menu);
                Assert.False(menu.Shows("Player Name"));
                Assert.True(lan.clients[0].Shows("Round has not Started"));
                // Before joining, Alice's row already shows zero scores and the state Dead.
                Row(lan.clients[0], 0, "Alice", "0", "0", "Dead");
            }
        }

        /// <summary>
        /// Always moves the "Alice" object in g's world, whatever g is, then steps the lan so the
        /// trap's trigger runs.
        /// </summary>
        static void Move(Lan lan, Game g, Vector3 position)
        {
            g.Find("Alice").transform.position = position;
            lan.Run(0.1f);
        }

        // Bat trap.
        [Fact]
        public void PlayerEnteringTheBatTrapSetsOffSoundBatsAndAFlickeringLightForASecond()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                GameObject trap = a.Find("Level/BatTrap");
                Light light = a.Get<Light>("Level/BatTrap/BatLight");
                Assert.False(light.enabled || trap.audio.isPlaying);
                // One unit below the trap's origin counts as inside it; the sound and bats start
                // within one 0.1 s step.
                Move(lan, a, trap.transform.position + Vector3.down);
                Assert.True(trap.audio.isPlaying && a.Get<ParticleSystem>("Level/BatTrap/Bats").isPlaying);
                // Counts the light's on/off changes over 40 frames (0.8 s); more than 5 changes
                // means it flickers rather than stays lit.
                int toggles = 0;
                bool on = light.enabled;
                for (int f = 0; f < 40; f++)
                {
                    lan.Run(Game.Frame);
                    toggles += light.enabled != on ? 1 : 0;
                    on = light.enabled;
                }
                Assert.True(toggles > 5);
                lan.Run(0.3f);
                Assert.False(light.enabled || light.GetComponent<Flickering>()._lightBat);
                lan.Run(1f);
                Assert.False(light.enabled);
            }
        }

        // No second set-off within the cool-down, none while cloaked.
        [Fact]
        public void BatTrapIgnoresEntriesDuringItsCoolDownAndCloakedPlayers()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game a = lan.clients[0];
                GameObject trap = a.Find("Level/BatTrap");
                // Alice's spawn position serves as the spot outside the trap.
                Vector3 inside = trap.transform.position + Vector3.down, outside = a.Find("Alice").transform.position;
                Move(lan, a, inside);
                Move(lan, a, outside);
                // The re-entry 2 s later still falls within the cool-down, so playCount stays 1.
                lan.Run(2f);
                Move(lan, a, inside);
                Move(lan, a, outside);
                Assert.Equal(1, trap.audio.playCount);
                lan.Run(3f);
                Press(lan, a, KeyCode.I);
                a.world.input.TapButton("Use Tool");
                lan.Run(0.1f);
                Assert.True(a.Find("Alice").GetComponent<CloakWeapon>().isCloaked);
                Move(lan, a, inside);
                Move(lan, a, outside);
                Assert.Equal(1, trap.audio.playCount);
                Assert.False(a.Get<Light>("Level/BatTrap/BatLight").GetComponent<Flickering>()._lightBat);
                // After 5 s more, an entry counts again, giving the second play.
                lan.Run(5f);
                Move(lan, a, inside);
                Assert.Equal(2, trap.audio.playCount);
            }
        }

        // Mesh wobble.
        [Fact]
        public void LevelMeshVerticesMoveEachFrameAroundTheirRestPlace()
        {
            // A lan with no clients: the server alone runs the level.
            using (Lan lan = new Lan())
            {
                Game s = lan.server;
                // Rest positions come from the Level_0 prefab's shared mesh, which the running
                // animation does not write to, unlike filter.mesh.
                Vector3[] rest = s.world.FindPrefab("Level_0").transform.Find("WobblingCrystal").GetComponent<MeshFilter>().sharedMesh.vertices;
                MeshFilter filter = s.Get<MeshFilter>("Level/WobblingCrystal");
                Vector3 power = filter.GetComponent<SC_MeshAnimate>()._V3_powerEffect;
                Vector3[] last = filter.mesh.vertices;
                for (int f = 0; f < 20; f++)
                {
                    s.Run(Game.Frame);
                    Vector3[] now = filter.mesh.vertices;
                    Assert.Equal(rest.Length, now.Length);
                    // Each frame at least one vertex must differ from the previous frame, while
                    // every vertex stays within _V3_powerEffect of its rest position on each axis.
                    Assert.Contains(now, v => !last.Contains(v));
                    for (int i = 0; i < rest.Length; i++)
                    {
                        Vector3 d = now[i] - rest[i];
                        Assert.True(Mathf.Abs(d.x) <= power.x && Mathf.Abs(d.y) <= power.y && Mathf.Abs(d.z) <= power.z);
                    }
                    last = now;
                }
            }
        }
    }
}
