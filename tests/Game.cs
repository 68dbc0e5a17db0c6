// Test helpers: games started from the host's scenes in engine worlds, played in game time. The
// tests run one at a time (the game's port is fixed) and keep PlayerPrefs in a temporary file.
using System;
using System.IO;
using System.Linq;
using GlowHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Glow.Tests
{
    public sealed class Game : IDisposable
    {
        public const float Frame = 0.02f;
        public readonly World world = new World();

        public Game(string scene)
        {
            PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "glow-tests-" + Environment.ProcessId + ".txt");
            world.echo = false;
            Scenes.Register(world);
            world.LoadLevelNow(scene);
        }

        // A new user: no saved names, IP or map.
        public static Game Fresh(string scene)
        {
            PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "glow-tests-" + Environment.ProcessId + ".txt");
            PlayerPrefs.DeleteAll();
            return new Game(scene);
        }

        // Steps every game in turn, a frame at a time, for that many game seconds.
        public static void Run(float seconds, params Game[] games)
        {
            for (float t = 0; t < seconds; t += Frame)
            {
                foreach (Game g in games)
                {
                    g.world.Step(Frame);
                }
            }
        }

        // Steps until the condition holds (checked with each game's world current in turn) or
        // the time runs out, and returns whether it held.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, params Game[] games)
        {
            for (float t = 0; t < maxSeconds; t += Frame)
            {
                foreach (Game g in games)
                {
                    g.world.Step(Frame);
                }
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        public void Run(float seconds) { Run(seconds, this); }

        public GameObject Find(string name)
        {
            world.MakeCurrent();
            return GameObject.Find(name);
        }

        public T Get<T>(string name) where T : Component
        {
            GameObject go = Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        // The host's click: a GUI button or toggle by its text, else a collider by its name.
        public void Click(string text, int nth = 1)
        {
            world.MakeCurrent();
            Assert.True(Program.Click(world, text, nth), "nothing to click: " + text);
        }

        public MultiplayerManagerScript Manager { get { return Get<MultiplayerManagerScript>("MultiplayerManager"); } }

        public PlayerDatabase Players { get { return Get<PlayerDatabase>("MultiplayerManager"); } }

        public bool Shows(string text) { return world.gui.Shows(text); }

        public bool Logged(string text) { return world.log.Any(l => l.Contains(text)); }

        public void Dispose() { world.Dispose(); }
    }

    // A server and clients started from the menu as the game joins them: the server through
    // MultiplayerManagerScript.CreateServer and each client through ConnectToAServer, the calls
    // that the menu's Launch buttons make.
    public sealed class Lan : IDisposable
    {
        public readonly Game server;
        public readonly Game[] clients;

        public Lan(params string[] names)
        {
            server = Game.Fresh("MenuScene");
            clients = names.Select(n => new Game("MenuScene")).ToArray();
            try
            {
                server.Run(0.1f);
                server.Manager.CreateServer("Server", 0);
                Run(0.1f);
                for (int i = 0; i < names.Length; i++)
                {
                    clients[i].Manager.ConnectToAServer(names[i], "127.0.0.1");
                    string name = names[i];
                    Game[] connected = All.Take(i + 2).ToArray();
                    Assert.True(RunUntil(() => connected.All(g => g.Players.PlayerList.Any(p => p.playerName == name)), 30),
                        name + " did not reach every player list");
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public Game[] All { get { return new[] { server }.Concat(clients).ToArray(); } }

        public void Run(float seconds) { Game.Run(seconds, All); }

        public bool RunUntil(Func<bool> condition, float maxSeconds) { return Game.RunUntil(condition, maxSeconds, All); }

        // Every client clicks Join Game; the round commences and each spawns its player.
        public void JoinAndSpawn()
        {
            foreach (Game c in clients)
            {
                c.Click("Join Game");
            }
            Assert.True(RunUntil(() => clients.All(c => c.Find("SpawnManager").GetComponent<SpawnScript>().iAmDestroyed == false)
                && All.All(g => g.world.Components<CharName>().Count == clients.Length), 20), "the players did not spawn");
            Run(1f);
        }

        public void Dispose()
        {
            foreach (Game g in All.Reverse())
            {
                g.Dispose();
            }
        }
    }
}
