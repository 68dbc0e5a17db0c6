// The "MenuScene"/"GameScene" builder: the MultiplayerManager (first networked object, so every
// peer gives its NetworkView the same scene view ID), the sound manager and the 3D menu. Camera
// position i looks along +z at its panel 10 units ahead; the options panel also sits to the right
// of the overall view (as the menu shows no camera move to it), so its pickers can be clicked.
using UnityEngine;
using B = GlowHost.Build;

namespace GlowHost
{
    public static class MenuScene
    {
        /// <summary>
        /// Indexed by the numbers the Panel calls pass in: 0 overall, 1 play, 2 options, 3 create,
        /// 4 connect. Spot 2 at (9, 0, 10) puts the options panel at (9, 0, 20), to the right of
        /// and behind the overall panel at (0, 0, 10).
        /// </summary>
        static readonly Vector3[] cameraSpots =
        {
            new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(9f, 0f, 10f),
            new Vector3(300f, 0f, 0f), new Vector3(400f, 0f, 0f)
        };

        public static void Build()
        {
            // Must come before every FindPrefab below; after the first build it returns at once
            // and the existing prefabs are reused.
            Prefabs.Ensure();
            World w = World.current;

            GameObject manager = B.Obj("MultiplayerManager");
            B.Add<NetworkView>(manager);
            MultiplayerManagerScript multi = B.Add<MultiplayerManagerScript>(manager);
            multi.ServerCamera = w.FindPrefab("ServerCamera");
            // Levels, spawn managers and thumbnails are parallel two-entry arrays, entry i
            // belonging to level i.
            multi.Levels = new[] { w.FindPrefab("Level_0"), w.FindPrefab("Level_1") };
            multi.Spawn_Managers = new[] { w.FindPrefab("SpawnManager_0"), w.FindPrefab("SpawnManager_1") };
            multi.levelThumbnails = new[] { B.Tex("LevelThumbnail_0", 128, 128), B.Tex("LevelThumbnail_1", 128, 128) };
            multi.NameManager = w.FindPrefab("NameManager");
            // Takes the crosshair textures from the Player prefab's CharHudDisplay, so this line
            // needs the Player prefab that Ensure builds.
            multi.crosshairs = w.FindPrefab("Player").GetComponent<CharHudDisplay>().crosshairTextures;
            B.Add<PlayerDatabase>(manager);
            B.Add<ScoreTable>(manager).whiteBackGroundTexture = new Texture2D(16, 16) { name = "WhiteBackground" };
            B.Add<ChatWindow>(manager);
            B.Add<CombatWindow>(manager);
            MapAndHelpOverlay overlay = B.Add<MapAndHelpOverlay>(manager);
            overlay.mapTexture = B.Tex("GlobalMap", 512, 512);
            overlay.helpTexture = B.Tex("GlobalHelp", 512, 512);
            B.Add<GameVariables>(manager);

            GameObject sound = B.Obj("SoundManager");
            // The menu theme starts playing as soon as the scene is built; GameTheme is added
            // second, set to loop but not started.
            AudioSource menuTheme = B.Sound(sound, "MenuTheme", 120f);
            menuTheme.loop = true;
            menuTheme.Play();
            B.Sound(sound, "GameTheme", 180f).loop = true;
            B.Add<SoundManager>(sound);

            // Only one object with this name is kept; an existing one is left in place and no
            // second one is made.
            if (GameObject.Find("SkipToProtoypeSlide") == null)
                B.Add<SkipToProtoypeScript>(B.Obj("SkipToProtoypeSlide"));

            B.Add<InputVariablesManager>(B.Obj("InputVariablesManager"));

            multi.menuCameraScript = Menu3D();
        }

        static MenuCameraBehaviour Menu3D()
        {
            GameObject menu = B.Obj("Menu3D");

            // 3D text templates (renderers off), made before the text fields that clone them
            GameObject alphabet = B.Obj("Alphabet", menu, new Vector3(0f, -100f, 0f));
            // The templates are named ascii_00 to ascii_94, since "00" pads to two digits. They
            // sit under Alphabet, 100 units below the menu, with their renderers off.
            for (int i = 0; i < 95; i++)
                B.Mesh(B.Obj("ascii_" + i.ToString("00"), alphabet), "Ascii", false);

            var spots = new Transform[5];
            // Menu3D sits at the origin, so each camera position's local coordinates are also its
            // world coordinates.
            for (int i = 0; i < 5; i++)
                spots[i] = B.Obj("CameraPosition_" + i, menu, cameraSpots[i]).transform;

            // The camera starts at spot 0, facing the overall panel.
            GameObject cam = B.Obj("MenuCamera", menu, cameraSpots[0]);
            cam.tag = "MainCamera";
            B.Add<Camera>(cam);
            B.Add<AudioListener>(cam);
            B.Add<GUILayer>(cam);
            Animation anim = B.Add<Animation>(cam);
            anim.playAutomatically = false;
            foreach (string clip in new[] { "Overall_to_Play", "Play_to_Overall", "Play_to_CreateAServer",
                "CreateAServer_to_Play", "Play_to_ConnectToAServer", "ConnectToAServer_to_Play", "Options_to_Overall" })
                anim.AddClip(B.Clip(clip, 1.8f));
            MenuCameraBehaviour behaviour = B.Add<MenuCameraBehaviour>(cam);
            behaviour.cameraPositions = spots;
            behaviour.mainCameraLight = B.Light(B.Obj("CameraLight", cam), 0.6f, 30f);

            GameObject spot = B.Obj("MenuSpotLight", menu, new Vector3(0f, 8f, 6f));
            // A local pitch of 90 degrees turns the light's forward axis from +z to -y, so it
            // shines straight down from 8 units up.
            spot.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            B.Light(spot, 4f, 30f);
            B.Add<MenuSpotLightFlickeringScript>(spot);

            GameObject glow = B.Obj("GlowLogo", menu, new Vector3(0f, 4f, 12f));
            B.Mesh(glow, "GlowLogo");
            behaviour.GlowLogo = glow;
            GameObject ican = B.Obj("IcanLogo", menu, new Vector3(0f, -4.5f, 12f));
            B.Mesh(B.Obj("IcanLogo_Text", ican, new Vector3(-1f, 0f, 0f)), "IcanLogo");
            B.Mesh(B.Obj("IcanLogo_Mark", ican, new Vector3(1.5f, 0f, 0f)), "IcanLogo");
            behaviour.IcanLogo = ican;

            // Overall: Play, Options, Quit
            GameObject overall = Panel(menu, "menu_Overall", 0);
            Button(overall, "Play", 0f, 1.5f);
            Button(overall, "Options", 0f, 0f);
            Button(overall, "Quit", 0f, -1.5f);

            GameObject play = Panel(menu, "menu_Play", 1);
            Button(play, "Create a server", 0f, 1.5f);
            Button(play, "Connect to a server", 0f, 0f);
            Button(play, "Back_Play", 0f, -1.5f);

            // Create: made before the options pickers, so the first "<" and ">" are the map's
            GameObject create = Panel(menu, "menu_Create", 3);
            TextField(create, "Server Name", 3f);
            var previews = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // Both previews share one spot and start inactive; they go to the map picker's
                // DigitManager.
                previews[i] = B.Obj("MapPreview_" + i, create, new Vector3(5f, -2.5f, 2f));
                B.Mesh(previews[i], "MapPreview_" + i);
                previews[i].SetActive(false);
            }
            DigitManager map = Picker(create, "Map", 1.2f);
            map.previewLevels = previews;
            Button(create, "Launch_Create", 0f, -0.8f);
            Button(create, "Back_Create", 0f, -2.3f);
            // The map light sits 3 units in front of the create panel, next to the previews at x =
            // 5.
            behaviour.mapLight = B.Light(B.Obj("MapLight", create, new Vector3(5f, 0f, -3f)), 0.6f, 15f);

            GameObject options = Panel(menu, "menu_Options", 2);
            // Reads the digit prefabs by name, so it depends on Ensure having run at the top of
            // Build.
            Transform[] digits = Prefabs.Digits();
            string[] settings = { "Volume", "Mouse Sensitivity", "Contrast", "Field of view" };
            // The four pickers land at y = 3.5, 2.0, 0.5 and -1.0, above the back button at -2.5,
            // and all of them share one digit array.
            for (int i = 0; i < settings.Length; i++)
                Picker(options, settings[i], 3.5f - 1.5f * i).digitMeshes = digits;
            Button(options, "Back_Options", 0f, -2.5f);

            GameObject connect = Panel(menu, "menu_Connect", 4);
            TextField(connect, "Your Name", 3f);
            TextField(connect, "Server IP", 1.5f);
            // The button is 2 wide at x = 5, on the same row (y = 1.5) as the Server IP field.
            Button(connect, "local", 5f, 1.5f, 2f);
            Button(connect, "Launch_Connect", 0f, -0.5f);
            Button(connect, "Back_Connect", 0f, -2f);

            behaviour.menu_Overall = overall;
            behaviour.menu_Play = play;
            behaviour.menu_Options = options;
            behaviour.menu_Create = create;
            behaviour.menu_Connect = connect;
            return behaviour;
        }

        static GameObject Panel(GameObject menu, string name, int index)
        {
            // The panel is placed 10 units along +z from its camera spot; for example, index 3
            // gives (300, 0, 10).
            return B.Obj(name, menu, cameraSpots[index] + new Vector3(0f, 0f, 10f));
        }

        // A lit button mesh with a collider named as MenuCameraBehaviour.CheckClick expects.
        static GameObject Button(GameObject panel, string name, float x, float y, float width = 4f)
        {
            // The button's name is also the name of the object holding the collider, and its
            // material is "Button_" plus that name. The box is 1 high and 0.2 deep.
            GameObject b = B.Obj(name, panel, new Vector3(x, y, 0f));
            B.Mesh(b, "Button_" + name);
            B.Box(b, new Vector3(width, 1f, 0.2f));
            return b;
        }

        // Clicked by its name; the child's VolumetricText writes leftwards from the right end and
        // moves its first MeshRenderer below it (the blinking cursor), so that sits one level down.
        static void TextField(GameObject panel, string name, float y)
        {
            // The field is 7 wide at x = -1, spanning -4.5 to 2.5. Its text starts at local x = 3,
            // which is panel x = 2, half a unit inside the right edge.
            GameObject field = Button(panel, name, -1f, y, 7f);
            GameObject text = B.Obj("Text", field, new Vector3(3f, 0f, -0.3f));
            B.Add<VolumetricText>(text);
            // The cursor template starts hidden, 0.4 below the text origin.
            B.Mesh(B.Obj("Cursor", text, new Vector3(0f, -0.4f, 0f)), "TextCursor", false);
        }

        // "<" and ">" sit beside the DigitManager under one parent, as CheckClick looks it up.
        static DigitManager Picker(GameObject panel, string name, float y)
        {
            GameObject picker = B.Obj(name + " Picker", panel, new Vector3(0f, y, 0f));
            GameObject value = B.Obj(name, picker);
            // The value box is 2 wide at the picker's centre, and the one-wide arrow buttons sit 3
            // units to either side.
            B.Box(value, new Vector3(2f, 1f, 0.2f));
            DigitManager digits = B.Add<DigitManager>(value);
            digits.previewLevels = new GameObject[0];   // Unity serializes unset arrays as empty
            digits.digitMeshes = new Transform[0];
            Button(picker, "<", -3f, 0f, 1f);
            Button(picker, ">", 3f, 0f, 1f);
            return digits;
        }
    }
}
