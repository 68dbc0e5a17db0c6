/*
 * Tests the 3D main menu scene by driving a Game with clicks, typed text and timed runs. It then
 * checks light intensities, material "_Illum" values, camera positions, shown messages and the 3D
 * text built under fields and pickers. Menu opens the scene and waits out the fade-in. Click waits
 * for the transition that follows. Text3D rebuilds a field's string from the names of its
 * character children. SavedValuesShowInsteadOfDefaults disposes a Fresh game, writes PlayerPrefs,
 * opens the scene with the constructor, and deletes all prefs at the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Glow.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The exact message that Options shows; tests look it up with g.Shows.
        /// </summary>
        const string Sorry = "Sorry! Main Menu options aren't implemented yet, check them out in game!";

        /// <summary>
        /// Runs for 4.5 s, which MenuFadesInAndMovesBetweenPanels shows is long enough for the
        /// camera light to reach 0.6 and the logos and buttons to pass 0.9 illumination. The caller
        /// owns and disposes the returned game.
        /// </summary>
        static Game Menu()
        {
            Game g = Game.Fresh("MenuScene");
            g.Run(4.5f);
            return g;
        }

        /// <summary>
        /// nth picks among objects with the same name, e.g. nth 2 clicks the second "&gt;" button.
        /// The default 2.5 s wait lets a camera move finish before asserting; tests pass 0.1 s for
        /// clicks that change things in place.
        /// </summary>
        static void Click(Game g, string name, float wait = 2.5f, int nth = 1)
        {
            g.Click(name, nth);
            g.Run(wait);
        }

        /// <summary>
        /// Tests read above 0.9 as lit, and below 0.05 (or exactly 0) as dark.
        /// </summary>
        static float Illum(Game g, string name) { return g.Get<MeshRenderer>(name).material.GetFloat("_Illum"); }

        // The 3D text drawn under a field or picker, read back from its ascii_NN or digit clones.
        static string Text3D(Game g, string parent, params string[] skip)
        {
            // The word object is the first child of the parent whose name is not in skip; without
            // one the text reads as "".
            Transform word = g.Find(parent).transform.Cast<Transform>().FirstOrDefault(t => !skip.Contains(t.name));
            // Each child of the word gives one character. For "ascii_NN", the two digits after the
            // prefix are added to 32, e.g. "ascii_33" gives 32 + 33 = 65, 'A'. Any other child
            // name gives its first character, as digit clones do.
            return word == null ? "" : string.Concat(word.Cast<Transform>().Select(c => c.name.StartsWith("ascii_")
                ? ((char)(32 + int.Parse(c.name.Substring(6, 2)))).ToString() : c.name.Substring(0, 1)));
        }

        /// <summary>
        /// Skips the "Text" child, which holds the Cursor.
        /// </summary>
        static string Field(Game g, string name) { return Text3D(g, name, "Text"); }

        /// <summary>
        /// The digits sit under "&lt;name&gt; Picker", beside a label named like the picker and the
        /// two arrow buttons, which are all skipped.
        /// </summary>
        static string Digits(Game g, string name) { return Text3D(g, name + " Picker", name, "<", ">"); }

        static bool Preview(Game g, int i) { return g.Find("menu_Create").transform.Find("MapPreview_" + i).gameObject.activeSelf; }

        // Logo, buttons and camera light fade in; the buttons move the camera and light their panel; Quit quits.
        [Fact]
        public void MenuFadesInAndMovesBetweenPanels()
        {
            // Uses Fresh directly rather than Menu so the start of the fade can be sampled at 0.1
            // s.
            using (Game g = Game.Fresh("MenuScene"))
            {
                Light light = g.Get<Light>("CameraLight");
                g.Run(0.1f);
                Assert.True(light.intensity < 0.05f && Illum(g, "GlowLogo") < 0.1f && Illum(g, "Play") == 0f);
                g.Run(4.5f);
                Assert.Equal(0.6f, light.intensity, 3);
                Assert.True(Illum(g, "GlowLogo") > 0.9f && Illum(g, "IcanLogo_Text") > 0.9f && Illum(g, "Quit") > 0.9f);
                Transform cam = g.Find("MenuCamera").transform;
                // Each tuple holds the button clicked, the CameraPosition_ index the camera must
                // reach, an object that must be lit and one that must be dark. The moves chain
                // Play to 1, Connect to 4, back to 1, Create to 3, back to 1, and Back_Play to 0.
                // Every step also expects the camera light at 0.4.
                var moves = new[] { ("Play", 1, "Connect to a server", "Play"), ("Connect to a server", 4, "Launch_Connect", "Create a server"),
                    ("Back_Connect", 1, "Create a server", "Launch_Connect"), ("Create a server", 3, "Launch_Create", "Connect to a server"),
                    ("Back_Create", 1, "Connect to a server", "Launch_Create"), ("Back_Play", 0, "Options", "Back_Play") };
                foreach (var (button, spot, lit, dark) in moves)
                {
                    Click(g, button);
                    Assert.True(cam.position == g.Find("CameraPosition_" + spot).transform.position, button);
                    Assert.True(Illum(g, lit) > 0.9f && Illum(g, dark) < 0.05f && Mathf.Abs(light.intensity - 0.4f) < 0.01f, button);
                    // Spot 3 is where Create a server leads, and its MapLight must be at 0.6.
                    if (spot == 3)
                    {
                        Assert.Equal(0.6f, g.Get<Light>("MapLight").intensity, 2);
                    }
                }
                // Quit is delayed: the request is still false after Click's 2.5 s wait, and it is
                // set, with Options dark, one second later.
                Click(g, "Quit");
                Assert.False(g.world.quitRequested);
                g.Run(1f);
                Assert.True(g.world.quitRequested && Illum(g, "Options") < 0.05f);
            }
        }

        // Options shows its message for 4 s only, without moving the camera.
        [Fact]
        public void OptionsMessageGoesAfterFourSeconds()
        {
            using (Game g = Menu())
            {
                Assert.False(g.Shows(Sorry));
                // After the 3.8 s wait the message still shows; at 4.2 s it is gone.
                Click(g, "Options", 3.8f);
                Assert.True(g.Shows(Sorry));
                Assert.True(g.Find("MenuCamera").transform.position == Vector3.zero);
                g.Run(0.4f);
                Assert.False(g.Shows(Sorry));
            }
        }

        // The fields show their defaults in 3D; clicking one and typing edits it with a blinking cursor that follows; "local" puts 127.0.0.1.
        [Fact]
        public void TextFieldsShowAndEdit()
        {
            using (Game g = Menu())
            {
                // The defaults are read before any panel opens, so the 3D words exist from the
                // start.
                Assert.Equal(new[] { "Server", "Player", "127.0.0.1" }, new[] { "Server Name", "Your Name", "Server IP" }.Select(f => Field(g, f)));
                Click(g, "Play");
                Click(g, "Connect to a server");
                // The cursor is disabled until its field is clicked.
                MeshRenderer cursor = g.Find("Your Name").transform.Find("Text/Cursor").GetComponent<MeshRenderer>();
                Vector3 start = cursor.transform.position;
                Assert.False(cursor.enabled);
                Click(g, "Your Name", 0.1f);
                // Samples the cursor over 60 frames; seeing both states proves it blinks within
                // that span.
                bool[] blink = Enumerable.Range(0, 60).Select(i => { g.Run(Game.Frame); return cursor.enabled; }).ToArray();
                Assert.Contains(true, blink);
                Assert.Contains(false, blink);
                // Six backspaces erase the six letters of "Player" before "Bob" is typed.
                g.world.input.Type("\b\b\b\b\b\bBob");
                g.Run(0.3f);
                Assert.Equal("Bob", Field(g, "Your Name"));
                // start, taken before focusing, is the empty-field position
                // (BackspaceOnEmptyFieldDoesNothing). Each character shifts the cursor by -1.5 in
                // x, so three letters give -4.5.
                Assert.True(cursor.transform.position == start + new Vector3(-4.5f, 0f, 0f));
                Click(g, "Server IP", 0.1f);
                g.world.input.Type("\b\b\b\b");
                g.Run(0.2f);
                Assert.Equal("127.0", Field(g, "Server IP"));
                Assert.Equal("Bob", Field(g, "Your Name"));
                Click(g, "local", 0.1f);
                Assert.Equal("127.0.0.1", Field(g, "Server IP"));
            }
        }

        // Backspace on an emptied field deletes nothing and keeps the cursor at its start.
        [Fact]
        public void BackspaceOnEmptyFieldDoesNothing()
        {
            using (Game g = Menu())
            {
                Click(g, "Play");
                Click(g, "Create a server");
                Transform cursor = g.Find("Server Name").transform.Find("Text/Cursor");
                Vector3 start = cursor.position;
                Click(g, "Server Name", 0.1f);
                // Eight backspaces on the six-letter "Server" press backspace twice on an empty
                // field.
                g.world.input.Type("\b\b\b\b\b\b\b\b");
                g.Run(0.3f);
                Assert.Equal("", Field(g, "Server Name"));
                Assert.True(cursor.position == start);
                Assert.DoesNotContain(g.world.log, l => l.StartsWith("Exception"));
                g.world.input.Type("A");
                g.Run(0.1f);
                Assert.Equal("A", Field(g, "Server Name"));
                Assert.True(cursor.position == start + new Vector3(-1.5f, 0f, 0f));
            }
        }

        // Saved server name, player name, IP and map show instead of the defaults.
        [Fact]
        public void SavedValuesShowInsteadOfDefaults()
        {
            // The Fresh game is disposed before the prefs are written, and the scene is then
            // opened with the constructor instead of Fresh.
            Game.Fresh("MenuScene").Dispose();
            PlayerPrefs.SetString("serverName", "Arena");
            PlayerPrefs.SetString("playerName", "Zoe");
            PlayerPrefs.SetString("connectToIP", "10.0.0.7");
            // Level 1 must show MapPreview_1 and hide MapPreview_0.
            PlayerPrefs.SetInt("selectedLevel", 1);
            using (Game g = new Game("MenuScene"))
            {
                g.Run(0.1f);
                Assert.Equal(new[] { "Arena", "Zoe", "10.0.0.7" }, new[] { "Server Name", "Your Name", "Server IP" }.Select(f => Field(g, f)));
                Assert.True(Preview(g, 1) && !Preview(g, 0));
            }
            // Clears the prefs written above, so these values do not carry into other tests.
            PlayerPrefs.DeleteAll();
        }

        // "<" and ">" change the picker they belong to and redraw its digits; on the Map picker they switch the preview.
        [Fact]
        public void PickersChangeValuesAndPreview()
        {
            using (Game g = Menu())
            {
                Assert.Equal("0", Digits(g, "Volume"));
                // From 0, three ">" and one "<" leave Volume at 2. The nth 2 click then raises the
                // second picker, which must read 1 while Volume stays at 2.
                for (int i = 0; i < 3; i++)
                {
                    Click(g, ">", 0.1f);
                }
                Click(g, "<", 0.1f);
                Click(g, ">", 0.1f, 2);
                Assert.Equal("2", Digits(g, "Volume"));
                Assert.Equal("1", Digits(g, "Mouse Sensitivity"));
                Click(g, "Play");
                Click(g, "Create a server");
                // On the create panel the same first ">" and "<" switch the map preview between 0
                // and 1.
                Assert.True(Preview(g, 0) && !Preview(g, 1));
                Click(g, ">", 0.1f);
                Assert.True(Preview(g, 1) && !Preview(g, 0));
                Click(g, "<", 0.1f);
                Assert.True(Preview(g, 0) && !Preview(g, 1));
            }
        }

        // A picker at its bounds doesn't pass them.
        [Fact]
        public void PickersStopAtTheirBounds()
        {
            using (Game g = Menu())
            {
                // "<" at 0 stays at 0, and eleven ">" from 0 stop at 10.
                Click(g, "<", 0.1f);
                Assert.Equal("0", Digits(g, "Volume"));
                for (int i = 0; i < 11; i++)
                {
                    Click(g, ">", 0.1f);
                }
                Assert.Equal("10", Digits(g, "Volume"));
                Click(g, "Play");
                Click(g, "Create a server");
                // The map picker also stays put at both ends: "<" at preview 0 and ">" at preview
                // 1 change nothing.
                Click(g, "<", 0.1f);
                Click(g, ">", 0.1f);
                Assert.True(Preview(g, 1) && !Preview(g, 0));
                Click(g, ">", 0.1f);
                Click(g, "<", 0.1f);
                Assert.True(Preview(g, 0) && !Preview(g, 1));
                Assert.DoesNotContain(g.world.log, l => l.StartsWith("Exception"));
            }
        }

        // A text whose word is set in the inspector draws it when it starts.
        [Fact]
        public void InspectorWordIsDrawnAtStart()
        {
            using (Game g = Menu())
            {
                // Builds by hand the Field/Text/Cursor shape the fields use, with a MeshRenderer
                // on the cursor, and sets inputString before the first run. The word object
                // appears under the name of its text, "Glow".
                GameObject field = new GameObject("Field");
                GameObject text = new GameObject("Text");
                text.transform.parent = field.transform;
                GameObject cursor = new GameObject("Cursor");
                cursor.AddComponent<MeshRenderer>();
                cursor.transform.parent = text.transform;
                text.AddComponent<VolumetricText>().inputString = "Glow";
                g.Run(0.1f);
                Assert.NotNull(g.Find("Glow"));
                Assert.DoesNotContain(g.world.log, l => l.StartsWith("Exception"));
            }
        }

        // The menu spotlight wavers between 0 and about 8, a step of 0.2 at a time.
        [Fact]
        public void SpotlightWavers()
        {
            // A fixed seed makes the random wavering repeat from run to run.
            UnityEngine.Random.seed = 8;
            using (Game g = Game.Fresh("MenuScene"))
            {
                Light spot = g.Get<Light>("MenuSpotLight");
                float[] seen = Enumerable.Range(0, 3000).Select(i => { g.Run(Game.Frame); return spot.intensity; }).ToArray();
                // Over 3000 frames the minimum must lie within 0.21 of 0, the maximum within 0.21
                // of 8, and every change between consecutive frames must stay below 0.21.
                Assert.InRange(seen.Min(), -0.21f, 0.21f);
                Assert.InRange(seen.Max(), 7.79f, 8.21f);
                Assert.All(seen.Zip(seen.Skip(1), (a, b) => Mathf.Abs(b - a)), d => Assert.True(d < 0.21f));
            }
        }
    }
}
