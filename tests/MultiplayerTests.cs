using System.Linq;
using UnityEngine;
using Xunit;

namespace Glow.Tests
{
    public class MultiplayerTests
    {
        /// <summary>
        /// Clicks each button on g and, after each click, runs every game in run for 3.5 s, so the
        /// other peers keep stepping while the menu transition ends.
        /// </summary>
        static void Menu(Game g, Game[] run, params string[] buttons)
        {
            foreach (string b in buttons)
            {
                g.Click(b);
                Game.Run(3.5f, run);
            }
        }

        /// <summary>
        /// The ray starts 0.2 units ahead of the player camera along its local z. It counts as
        /// aiming only if the first thing hit has the target's name.
        /// </summary>
        static bool Aims(Game g, string target)
        {
            Transform cam = g.Find(g.Manager.playerName + "/PlayerCamera").transform;
            return Physics.Raycast(cam.TransformPoint(0, 0, 0.2f), cam.forward, out RaycastHit hit) && hit.transform.name == target;
        }

        static void Shoot(Lan lan, Game g, string target)
        {
            g.world.input.TapKey(KeyCode.I);
            lan.Run(0.1f);
            Assert.True(Aims(g, target), "the shot would miss " + target);
            g.world.input.TapButton("Fire Weapon");
            lan.Run(0.5f);
        }

        static float Illum(Game g, string button) { return g.Get<MeshRenderer>(button).material.GetFloat("_Illum"); }

        [Fact] // Create a server through the 3D menu, then shut it down
        public void CreateServerThroughMenu()
        {
            using (Game s = Game.Fresh("MenuScene"))
            using (Game c = new Game("MenuScene"))
            {
                Game[] both = { s, c };
                // The ">" click picks map 1, which shows up later as the Ground_1 material and the
                // saved selectedLevel of 1.
                Menu(s, both, "Play", "Create a server", ">", "Launch_Create");
                s.world.MakeCurrent();
                Assert.Equal(NetworkPeerType.Server, Network.peerType);
                Assert.Equal("Ground_1", s.Get<MeshRenderer>("Level/Ground").sharedMaterial.name);
                Assert.NotNull(s.Find("ServerCamera"));
                Assert.Null(s.Find("Menu3D"));
                // While hosting, the server's fog density is 0.003.
                Assert.Equal(0.003f, s.world.fogDensity);
                Assert.False(s.Get<SoundManager>("SoundManager").MenuTheme.isPlaying);
                Assert.True(s.Shows("There must be 2 players to start a round.") && s.Shows("Start the game in a new window and connect to this server."));
                Assert.True(s.Shows("Server Name: Server") && s.Shows("Server IP: 127.0.0.1") && s.Shows("Number of Players connected: 0"));
                // The client connects through the manager, without going through the menu.
                c.Manager.ConnectToAServer("Alice", "127.0.0.1");
                // Polls the condition while stepping both games, for up to 5 s.
                Assert.True(Game.RunUntil(() => s.Shows("Number of Players connected: 1") && s.Shows("Average Ping: "), 5, both));
                s.Click("Shutdown Server");
                Game.Run(0.5f, both);
                // After shutdown the server is back in GameScene with Menu3D present and
                // disconnected, and the prefs saved at launch keep the server name and level 1.
                Assert.Equal("GameScene", s.world.loadedLevelName);
                Assert.NotNull(s.Find("Menu3D"));
                Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
                Assert.Equal("Server", PlayerPrefs.GetString("serverName"));
                Assert.Equal(1, PlayerPrefs.GetInt("selectedLevel"));
            }
        }

        [Fact] // Connect through the 3D menu with a typed name
        public void ConnectThroughMenu()
        {
            using (Game s = Game.Fresh("MenuScene"))
            using (Game c = new Game("MenuScene"))
            {
                Game[] both = { s, c };
                Game.Run(0.5f, both);
                // The server is created in code as "Den" on level 1, and only the client goes
                // through the menu.
                s.Manager.CreateServer("Den", 1);
                Menu(c, both, "Play", "Connect to a server", "Your Name");
                // Six backspaces erase the default "Player" before "Alice" is typed.
                c.world.input.Type("\b\b\b\b\b\bAlice");
                Game.Run(0.5f, both);
                Menu(c, both, "Launch_Connect");
                // Alice must appear in both the server's and her own client's player list.
                Assert.True(Game.RunUntil(() => s.Players.PlayerList.Any(p => p.playerName == "Alice")
                    && c.Players.PlayerList.Any(p => p.playerName == "Alice"), 5, both));
                Assert.Equal("Alice", PlayerPrefs.GetString("playerName"));
                Assert.Equal("127.0.0.1", PlayerPrefs.GetString("connectToIP"));
                SoundManager sound = c.Get<SoundManager>("SoundManager");
                Assert.True(sound.GameTheme.isPlaying && !sound.MenuTheme.isPlaying);
                Assert.Equal("Ground_1", c.Get<MeshRenderer>("Level/Ground").sharedMaterial.name);
                Assert.NotNull(c.Find("SpawnManager"));
                Assert.NotNull(c.Find("NameManager"));
            }
        }

        [Fact] // A client connecting mid-round sees every player where it stands
        public void LateClientSeesPlayersWhereTheyStand()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            using (Game carol = new Game("MenuScene"))
            {
                lan.JoinAndSpawn();
                Game alice = lan.clients[0];
                // Alice walks forward for 1 s and then settles for 0.5 s; the server's copy of her
                // then gives the reference position.
                alice.world.input.SetAxis("Vertical", 1);
                lan.Run(1);
                alice.world.input.SetAxis("Vertical", 0);
                lan.Run(0.5f);
                Vector3 at = lan.server.Find("Alice").transform.position;
                carol.Run(0.1f);
                carol.Manager.ConnectToAServer("Carol", "127.0.0.1");
                // carol is not part of lan, so she is added to the array to be stepped with it.
                Game[] all = lan.All.Concat(new[] { carol }).ToArray();
                Assert.True(Game.RunUntil(() => carol.Find("Alice") != null, 30, all));
                Game.Run(0.5f, all);
                // Carol's copy must lie within 0.01 of the server's. That point is more than 3
                // units from PlayerSpawn_0, so a copy left at the spawn point cannot pass.
                Assert.True((carol.Find("Alice").transform.position - at).magnitude < 0.01f);
                Assert.True((at - carol.Find("PlayerSpawn_0").transform.position).magnitude > 3);
            }
        }

        [Fact] // The server camera turns by itself, steers, zooms and goes on disconnect
        public void ServerCamera()
        {
            using (Lan lan = new Lan("Alice"))
            {
                Game s = lan.server;
                Transform rig = s.Find("ServerCamera").transform, cam = rig.Find("Camera");
                // Returns the yaw change over one second, wrapped to [-180, 180). E.g. 359 to 2
                // gives Repeat(2 - 359 + 180, 360) - 180 = 183 - 180 = 3.
                float Turn(float axis)
                {
                    s.world.input.SetAxis("Horizontal", axis);
                    float y = rig.eulerAngles.y;
                    lan.Run(1);
                    return Mathf.Repeat(rig.eulerAngles.y - y + 180, 360) - 180;
                }
                // With no input the rig turns about 3 degrees a second. An axis of -1 turns it
                // about +20, and +1 about -20.
                Assert.InRange(Turn(0), 2.5f, 3.5f);
                Assert.InRange(Turn(-1), 19, 21);
                Assert.InRange(Turn(1), -21, -19);
                s.world.input.SetAxis("Horizontal", 0);
                // Holding Change Weapon for 0.3 s brings the camera 25 to 35 units closer to its
                // rig.
                s.world.input.SetAxis("Change Weapon", 1);
                float far = cam.localPosition.magnitude;
                lan.Run(0.3f);
                Assert.InRange(far - cam.localPosition.magnitude, 25, 35);
                lan.clients[0].Click("Disconnect from Server");
                lan.Run(0.5f);
                Assert.Null(lan.clients[0].Find("ServerCamera"));
            }
        }

        [Fact] // The join window, two ready players, countdown, spawn points, leaving
        public void JoinAndSpawn()
        {
            using (Lan lan = new Lan("Alice", "Bob", "Carol"))
            {
                Game s = lan.server, a = lan.clients[0], b = lan.clients[1], c = lan.clients[2];
                // Before anyone joins, Carol sees the waiting window and a live Join button. She
                // then leaves, ends up in GameScene with Menu3D, and is dropped from the server's
                // list.
                Assert.True(c.Shows("window: Round has not Started") && c.Shows("button: Join Game"));
                c.Click("Disconnect from Server");
                lan.Run(1);
                Assert.Equal("GameScene", c.world.loadedLevelName);
                Assert.NotNull(c.Find("Menu3D"));
                Assert.DoesNotContain(s.Players.PlayerList, p => p.playerName == "Carol");
                // With one ready player the round does not start, and Alice's Join button is
                // disabled.
                a.Click("Join Game");
                lan.Run(1);
                Assert.True(a.Shows("window: Round has not Started") && a.Shows("button: Join Game (disabled)"));
                b.Click("Join Game");
                // The second join starts the countdown, seen from Countdown_9. Both players must
                // be spawned on the server within 12 s.
                Assert.True(lan.RunUntil(() => a.Shows("window: Round Starting") && a.Shows("texture: Countdown_9"), 2));
                Assert.True(lan.RunUntil(() => s.Find("Alice") != null && s.Find("Bob") != null, 12));
                lan.Run(1);
                // On every peer, Alice stands within 0.1 of (-10, 0, 0) and Bob within 0.1 of (10,
                // 0, 0).
                foreach (Game g in new[] { s, a, b })
                {
                    Assert.True(Vector3.Distance(g.Find("Alice").transform.position, new Vector3(-10, 0, 0)) < 0.1f);
                    Assert.True(Vector3.Distance(g.Find("Bob").transform.position, new Vector3(10, 0, 0)) < 0.1f);
                }
            }
        }

        [Fact] // Rounds start, go to the last one alive, score, collect stats and end; bodies go after two rounds
        public void Rounds()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                Game s = lan.server, b = lan.clients[1];
                GameObject[] first = null;
                // In each of two rounds Alice kills Bob, every peer shows her win, and the clients
                // return to the waiting window within 12 s.
                for (int round = 1; round <= 2; round++)
                {
                    lan.JoinAndSpawn();
                    Assert.True(s.Shows("Server: Round is Starting.") && s.Shows("Server: Round is in Progress"));
                    Shoot(lan, lan.clients[0], "Bob");
                    Assert.True(lan.RunUntil(() => lan.All.All(g => g.Shows("Alice wins the Round!")) && s.Shows("Server: Alice Wins the round."), 3));
                    Assert.True(lan.RunUntil(() => lan.clients.All(c => c.Shows("window: Round has not Started")), 12));
                    lan.Run(2);
                    foreach (Game g in lan.All)
                    {
                        PlayerDataClass alice = g.Players.PlayerList.Single(p => p.playerName == "Alice");
                        // The score equals the round number on every peer, and accuracy stays 100
                        // because every shot hits.
                        Assert.Equal(round, alice.playerRoundScore);
                        Assert.Equal(100, alice.playerAccuracy);
                    }
                    s.world.MakeCurrent();
                    // The ?? keeps the bodies found after round one. After round two that array
                    // still has its 2 entries, and exactly one has been destroyed; destroyed Unity
                    // objects compare equal to null.
                    first = first ?? GameObject.FindGameObjectsWithTag("DeadCharBody");
                }
                Assert.Equal(2, first.Length);
                Assert.Single(first, body => body == null);
                // A third round is joined, and Bob leaving during it must make the server end the
                // round within 2 s.
                lan.clients[0].Click("Join Game");
                b.Click("Join Game");
                lan.Run(1);
                b.Click("Disconnect from Server");
                Assert.True(lan.RunUntil(() => s.Shows("Server: Round has Ended."), 2));
            }
        }

        [Fact] // Kills are logged on every peer and the oldest line goes 10 s after the last entry
        public void CombatLog()
        {
            using (Lan lan = new Lan("Alice", "Bob", "Carol"))
            {
                lan.JoinAndSpawn();
                Shoot(lan, lan.clients[0], "Bob");
                Game c = lan.clients[2];
                // Carol turns at -0.5 Mouse X until her ray hits Alice, and then shoots her.
                c.world.input.SetAxis("Mouse X", -0.5f);
                Assert.True(lan.RunUntil(() => Aims(c, "Alice"), 3));
                c.world.input.SetAxis("Mouse X", 0);
                Shoot(lan, c, "Alice");
                // Log lines read "killer >>> victim".
                Assert.All(lan.All, g => Assert.True(g.Shows("Alice >>> Bob") && g.Shows("Carol >>> Alice")));
                // Nine seconds after Carol's kill, Alice's older line is still there. At 10.2 s it
                // is gone and Carol's line remains.
                lan.Run(9);
                Assert.All(lan.All, g => Assert.True(g.Shows("Alice >>> Bob")));
                lan.Run(1.2f);
                Assert.All(lan.All, g => Assert.True(!g.Shows("Alice >>> Bob") && g.Shows("Carol >>> Alice")));
            }
        }

        [Fact] // Announcements and messages reach every peer; typing frees the cursor and keeps M/H shut
        public void Chat()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game s = lan.server, a = lan.clients[0];
                Assert.All(lan.All, g => Assert.True(g.Shows("Server: Round is Starting.") && g.Shows("Server: Round is in Progress")));
                // The cursor is locked during play. The first Return opens the chat field and
                // frees the cursor; the second sends "gg" and locks it again.
                Assert.True(a.world.screen.lockCursor);
                a.world.input.TapKey(KeyCode.Return);
                lan.Run(0.2f);
                Assert.False(a.world.screen.lockCursor);
                a.world.input.Type("gg");
                lan.Run(0.2f);
                a.world.input.TapKey(KeyCode.Return);
                lan.Run(0.5f);
                Assert.All(lan.All, g => Assert.True(g.Shows("Alice: gg")));
                Assert.True(a.world.screen.lockCursor);
                // With the server's chat field open, holding Show Map and Show Help shows neither
                // texture.
                s.world.input.TapKey(KeyCode.Return);
                s.world.input.HoldButton("Show Map");
                s.world.input.HoldButton("Show Help");
                lan.Run(0.2f);
                Assert.False(s.Shows("texture: GlobalMap") || s.Shows("texture: GlobalHelp"));
            }
        }

        [Fact] // M and H show the map and help on the server and on a dead client, with its hints
        public void MapAndHelp()
        {
            using (Lan lan = new Lan("Alice"))
            {
                Game s = lan.server, a = lan.clients[0];
                // No round has started, so Alice is not spawned when she holds Show Help.
                s.world.input.HoldButton("Show Map");
                a.world.input.HoldButton("Show Help");
                lan.Run(0.2f);
                Assert.True(s.Shows("texture: GlobalMap") && a.Shows("texture: GlobalHelp"));
                Assert.True(a.Shows("Press [TAB] to view Scores & Stats, Press [M] to view Map, Press [H] for Help")
                    && a.Shows("At least 2 players are needed to start the round!"));
                // Releasing the buttons hides both textures again.
                s.world.input.ReleaseButton("Show Map");
                a.world.input.ReleaseButton("Show Help");
                lan.Run(0.2f);
                Assert.False(s.Shows("texture: GlobalMap") || a.Shows("texture: GlobalHelp"));
            }
        }

        [Fact] // Each player object bears its player's name on every peer
        public void PlayerNames()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                foreach (Game g in lan.All)
                {
                    foreach (string n in new[] { "Alice", "Bob" })
                    {
                        // Checks the CharName on each peer's copy of every player.
                        Assert.Equal(n, g.Find(n).GetComponent<CharName>().MyName);
                    }
                }
            }
        }

        [Fact] // fault: connecting with no server shows the reason and relights the connect menu
        public void FailedConnection()
        {
            using (Game c = Game.Fresh("MenuScene"))
            {
                // No server exists, so the launch fails. The Launch_Connect button is dark at
                // first, relit 2.2 s later, and the message is gone a second after that.
                Menu(c, new[] { c }, "Play", "Connect to a server");
                c.Click("Launch_Connect");
                Assert.True(Game.RunUntil(() => c.Shows("Failed to Connect. Reason : "), 5, c));
                Assert.True(Illum(c, "Launch_Connect") < 0.1f);
                c.Run(2.2f);
                Assert.True(Illum(c, "Launch_Connect") > 0.9f);
                c.Run(1);
                Assert.False(c.Shows("Failed to Connect"));
                Assert.NotNull(c.Find("Menu3D"));
            }
        }

        [Fact] // fault: no winner while two are alive; the last one alive wins
        public void RoundWinnerWhenOneIsLeft()
        {
            using (Lan lan = new Lan("Alice", "Bob", "Carol"))
            {
                lan.JoinAndSpawn();
                // Bob is dead, but Alice and Carol are alive, so there is no winner after 1 s.
                Shoot(lan, lan.clients[0], "Bob");
                lan.Run(1);
                Assert.False(lan.server.Shows("Wins the round."));
                // Carol is killed through her own client's copy of her Health object.
                lan.clients[2].Find("Carol/Health").GetComponent<CharHealthAndDamageController>().KillMyself(false);
                Assert.True(lan.RunUntil(() => lan.server.Shows("Server: Alice Wins the round."), 2));
            }
        }

        [Fact] // fault: an empty chat line sends nothing and closes the field
        public void EmptyChatLine()
        {
            using (Lan lan = new Lan("Alice"))
            {
                Game a = lan.clients[0];
                a.world.input.TapKey(KeyCode.Return);
                lan.Run(0.1f);
                Assert.True(a.Shows("textfield: "));
                a.world.input.Type("  ");
                lan.Run(0.1f);
                a.world.input.TapKey(KeyCode.Return);
                lan.Run(0.5f);
                Assert.False(a.Shows("textfield: "));
                Assert.All(lan.All, g => Assert.False(g.Shows("Alice:")));
            }
        }

        [Fact] // fault: a client leaving mid-round leaves the round to the other
        public void ClientLeavesMidRound()
        {
            using (Lan lan = new Lan("Alice", "Bob"))
            {
                lan.JoinAndSpawn();
                Game b = lan.clients[1];
                // Escape frees the cursor first, as NoChargeWhileCursorFree shows, and then the
                // disconnect button is clicked.
                b.world.input.TapKey(KeyCode.Escape);
                lan.Run(0.1f);
                b.Click("Disconnect from Server");
                // Within 2 s the server must both declare Alice the winner and remove Bob's
                // player.
                Assert.True(lan.RunUntil(() => lan.server.Shows("Server: Alice Wins the round.") && lan.server.Find("Bob") == null, 2));
                Assert.Equal("GameScene", b.world.loadedLevelName);
            }
        }

        [Fact] // fault: a loser leaving while the round ends leaves the win to its winner
        public void LoserLeavingAsTheRoundEndsKeepsTheWin()
        {
            using (Lan lan = new Lan("Alice", "Bob", "Carol"))
            {
                lan.JoinAndSpawn();
                // Alice and Bob die and Carol wins; Alice then leaves while the round is ending.
                // Carol's score on the server must still reach 1 within 8 s, with no exception
                // logged.
                lan.clients[0].Find("Alice/Health").GetComponent<CharHealthAndDamageController>().KillMyself(false);
                lan.clients[1].Find("Bob/Health").GetComponent<CharHealthAndDamageController>().KillMyself(false);
                Assert.True(lan.RunUntil(() => lan.server.Shows("Server: Carol Wins the round."), 2));
                lan.clients[0].Click("Disconnect from Server");
                Assert.True(lan.RunUntil(() => lan.server.Players.PlayerList.Single(p => p.playerName == "Carol").playerRoundScore == 1, 8));
                Assert.False(lan.server.Logged("Exception"));
            }
        }

        [Fact] // fault: a client leaving without joining takes no place from those waiting
        public void LeavingWithoutJoiningKeepsTheWaitingPlayers()
        {
            using (Lan lan = new Lan("Alice", "Bob", "Carol"))
            {
                // Alice joins, Bob leaves without joining, and Carol joins. Alice and Carol
                // spawning together within 15 s shows Bob's departure cost no ready player.
                lan.clients[0].Click("Join Game");
                lan.Run(0.5f);
                lan.clients[1].Click("Disconnect from Server");
                lan.Run(1f);
                lan.clients[2].Click("Join Game");
                Assert.True(lan.RunUntil(() => lan.server.Find("Alice") != null && lan.server.Find("Carol") != null, 15));
            }
        }

        [Fact] // fault: the join window is disabled while a round is in progress
        public void JoinDisabledWhileRoundInProgress()
        {
            using (Lan lan = new Lan("Alice", "Bob", "Carol"))
            {
                Game c = lan.clients[2];
                // Alice and Bob start a round while Carol waits.
                lan.clients[0].Click("Join Game");
                lan.clients[1].Click("Join Game");
                Assert.True(lan.RunUntil(() => lan.server.Find("Alice") != null && lan.server.Find("Bob") != null, 15));
                lan.Run(0.5f);
                Assert.True(c.Shows("window: Round in Progress") && c.Shows("button: Join Game (disabled)"));
                // A click is still queued on the disabled button, and 2 s later the server has no
                // Carol.
                c.world.gui.QueueClick("Join Game");
                lan.Run(2);
                Assert.Null(lan.server.Find("Carol"));
            }
        }
    }
}
