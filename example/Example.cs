// The start: it does the Unity player's part for the game and no more. It makes the three scenes'
// objects from the game's classes, wired as the editor's scenes would wire them (blank sprites,
// clips that only have names), reads each level's tilemap from a text file, runs the frames and
// takes typed commands for the clicks and the jump key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Example
{
    /** The level file's characters, in the order of WorldObject.WORLD_OBJECT_TYPE, and the tiles they stand for. */
    private const string characters = "L#FP^SJGBME";
    /// <summary>
    /// Each tile sits at the same index as its character in characters, so Tilemaps turns the index
    /// that IndexOf finds straight into a tile; a tile has only a name.
    /// </summary>
    private static TileBase[] tiles = new[] { "Luma", "Ground", "Flag", "FlagPole", "Spike", "SuperSpeed", "SuperJump", "Gravity", "Block", "MovingBlock", "Enemy" }.Select(name => new TileBase { name = name }).ToArray();
    /// <summary>
    /// These are listed in NineTile's row-by-row order. For example, with no ground on the left but
    /// ground above and below, Set picks row 1, column 0, which is index 3, "left".
    /// </summary>
    private static string[] pieces = { "top-left", "top", "top-right", "left", "centre", "right", "bottom-left", "bottom", "bottom-right" };

    /// <summary>
    /// This is set by Open and read by Tilemaps each time the Game scene is built.
    /// </summary>
    private static string levels;
    /// <summary>
    /// It holds the panels made since the last scene build. Each builder clears it first, because
    /// the previous scene's panels are gone from the scene but would otherwise still be listed by
    /// Status.
    /// </summary>
    private static List<GameObject> panels = new List<GameObject>();
    /// <summary>
    /// BuildGame sets it. Look and Status read it only while the Game scene is loaded.
    /// </summary>
    private static Camera camera;

    /// <summary>
    /// The levels folder is the first argument, or "levels" beside the program. Status is printed
    /// once, then each command's answer.
    /// </summary>
    public static void Main(string[] args)
    {
        Open(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "levels"));
        Console.WriteLine(Status());
        string line;
        // The loop stops at the end of input or at a line that trims to "quit".
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine(Run(line));
        }
    }

    /** Starts the game as the player does: the scenes registered, Home opened. */
    public static void Open(string levelsFolder)
    {
        levels = levelsFolder;
        // Restart empties the object list but leaves other statics alone, so GameMaster.instance
        // is cleared by hand on the next line.
        Host.Restart();
        GameMaster.instance = null;
        Host.AddScene(Scenes.HOME, BuildHome);
        Host.AddScene(Scenes.LEVEL_SELECT, BuildLevelSelect);
        Host.AddScene(Scenes.GAME, BuildGame);
        // Loading runs BuildHome and sends Awake. Start comes only with the first RunFrame, which
        // Open doesn't run.
        SceneManager.LoadScene(Scenes.HOME);
    }

    /** Carries out one typed command and answers with the status line. */
    public static string Run(string command)
    {
        // Only the first space splits the command, so a name may contain spaces. An empty line
        // gives words[0] == "" and falls through to the help text.
        string[] words = command.Trim().Split(' ', 2);
        if (words[0] == "click" && words.Length == 2)
        {
            // Only buttons on objects active in the hierarchy are found, so a button on a hidden
            // panel answers "no button". When two buttons share a name, the first in object-list
            // order wins.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
            if (button == null)
            {
                Console.WriteLine("no button " + words[1] + " in view");
            }
            else if (!button.interactable)
            {
                Console.WriteLine(words[1] + " is locked");
            }
            else
            {
                button.onClick();
                // One frame follows the handler, so that what it made or changed is updated, and
                // new behaviours get Start, before the status is read.
                Host.RunFrame();
            }
        }
        else if (words[0] == "press")
        {
            // The key only goes down on the next frame, so "press" alone changes nothing until
            // "frames".
            Host.Press(KeyCode.Space);
        }
        else if (words[0] == "release")
        {
            Host.Release(KeyCode.Space);
        }
        else if (words[0] == "frames" && words.Length == 2 && int.TryParse(words[1], out int count))
        {
            for (int i = 0; i < count; i++)
            {
                Host.RunFrame();
            }
        }
        else if (words[0] == "look")
        {
            Console.Write(Look());
        }
        else
        {
            Console.WriteLine("commands: click NAME, press, release, frames N, look, quit");
        }
        // Every command, even an unknown one, answers with the status line.
        return Status();
    }

    /** The camera's view, a character a tile, each object drawn by its level-file character. */
    public static string Look()
    {
        if (Host.scene != Scenes.GAME)
        {
            return "nothing to look at here\n";
        }
        Vector2 centre = camera.transform.position;
        // The window is 32 wide and 12 high, with the camera at column 16 and row 6 from the
        // bottom. A camera at (20.4, 3.7) gives left 4 and bottom -3, covering x 4 to 35 and y -3
        // to 8.
        int left = (int)Math.Floor(centre.x) - 16;
        int bottom = (int)Math.Floor(centre.y) - 6;
        char[,] view = new char[12, 32];
        // OrderBy is stable and sorts false before true, so the player is drawn last and shows
        // over anything in its cell.
        foreach (WorldObject worldObject in UnityEngine.Object.FindObjectsOfType<WorldObject>().OrderBy(o => o is Player))
        {
            int x = (int)Math.Floor(worldObject.GetPosition().x) - left;
            int y = (int)Math.Floor(worldObject.GetPosition().y) - bottom;
            // This reads the level-file character by the enum's value, so it relies on characters
            // following the enum's order.
            char c = characters[(int)worldObject.GetWorldObjectType()];
            if (x >= 0 && x < 32 && y >= 0 && y < 12)
            {
                // Row 11 - y puts higher y nearer the top. A flipped sprite shows as 'v' for a
                // spike and 'j' for anything else.
                view[11 - y, x] = worldObject.GetComponent<SpriteRenderer>().flipY ? (c == '^' ? 'v' : 'j') : c;
            }
        }
        // Cells still holding char 0 print as '.', giving 12 lines of 32.
        return string.Concat(Enumerable.Range(0, 12).Select(row => string.Concat(Enumerable.Range(0, 32).Select(x => view[row, x] == 0 ? '.' : view[row, x])) + "\n"));
    }

    private static string Status()
    {
        // Progress reads as world-level, for example "2-3".
        string status = "scene " + Host.scene + " | panels " + string.Join(",", panels.Where(panel => panel.activeInHierarchy).Select(panel => panel.name)) +
            " | progress " + GameMaster.GetUnlockedWorld() + "-" + GameMaster.GetUnlockedLevel();
        Player runner = UnityEngine.Object.FindObjectsOfType<Player>().FirstOrDefault();
        if (Host.scene == Scenes.GAME && runner != null)
        {
            // BuildGame always makes a World, so index 0 exists whenever the Game scene has a
            // runner.
            status += " | runner " + runner.GetPosition() + (runner.death ? " dead" : " alive") + " | gravity " + UnityEngine.Object.FindObjectsOfType<World>()[0].GravityDirection() +
                (GameController.IsPaused() ? " | paused" : " | running") + " | camera " + (Vector2)camera.transform.position;
        }
        return status;
    }

    private static void BuildHome()
    {
        panels.Clear();
        new GameObject("GameMaster").AddComponent<GameMaster>();
        HomeController home = new GameObject("HomeController").AddComponent<HomeController>();
        HomeUIController ui = new GameObject("HomeUIController").AddComponent<HomeUIController>();
        // The two controllers hold each other, as the editor would wire them.
        home.homeUIController = ui;
        ui.homeController = home;
        ui.homePanel = Panel("HomePanel", true);
        ui.aboutPanel = Panel("AboutPanel", false);
        AddButton(ui.homePanel, "Play", ui.LoadLevelSelect);
        AddButton(ui.homePanel, "About", () => ui.SetAboutPanel(true));
        AddButton(ui.aboutPanel, "Close", () => ui.SetAboutPanel(false));
    }

    private static void BuildLevelSelect()
    {
        panels.Clear();
        LevelSelectController controller = new GameObject("LevelSelectController").AddComponent<LevelSelectController>();
        LevelSelectUIController ui = new GameObject("LevelSelectUIController").AddComponent<LevelSelectUIController>();
        controller.levelSelectUIController = ui;
        ui.levelSelectController = controller;
        // Button "1-4" calls LoadWorld1Game(4).
        ui.world1Buttons = WorldButtons(1, ui.LoadWorld1Game);
        ui.world2Buttons = WorldButtons(2, ui.LoadWorld2Game);
        ui.world3Buttons = WorldButtons(3, ui.LoadWorld3Game);
        // Back has no panel, so it is in view for the whole scene.
        AddButton(null, "Back", ui.LoadHome);
    }

    private static void BuildGame()
    {
        panels.Clear();
        GameObject cameraObject = new GameObject("Main Camera");
        camera = cameraObject.AddComponent<Camera>();
        World world = new GameObject("World").AddComponent<World>();
        // This is taken off yVelocity at each FixedUpdate. An upward speed of 0.3 then carries
        // 0.28 + 0.26 + … + 0.02 = 2.1 units over 14 steps.
        world.gravity = 0.02f;

        WorldBuilder builder = new GameObject("WorldBuilder").AddComponent<WorldBuilder>();
        builder.world = world;
        builder.camera = camera;
        builder.cameraFollow = cameraObject.AddComponent<CameraFollow>();
        builder.world1Color = new Color(0.55f, 0.8f, 0.95f);
        builder.world2Color = new Color(0.95f, 0.75f, 0.5f);
        builder.world3Color = new Color(0.3f, 0.25f, 0.45f);
        builder.world1Tilemaps = Tilemaps(1);
        builder.world2Tilemaps = Tilemaps(2);
        builder.world3Tilemaps = Tilemaps(3);
        // Each world's detail tilemaps and backgrounds are seven empty objects, one for each
        // level.
        builder.world1DetailTilemaps = Blanks("Detail 1-");
        builder.world2DetailTilemaps = Blanks("Detail 2-");
        builder.world3DetailTilemaps = Blanks("Detail 3-");
        builder.world1Backgrounds = Blanks("Background 1-");
        builder.world2Backgrounds = Blanks("Background 2-");
        builder.world3Backgrounds = Blanks("Background 3-");
        // Each call makes a new prefab outside the scene, so the builder can only clone it.
        builder.prefab_flag = Prefab<Flag>("Flag", 1f);
        builder.prefab_flagPole = Prefab<FlagPole>("FlagPole", 1f);
        builder.prefab_spike = Prefab<Spike>("Spike", 0.6f);
        builder.prefab_gravity = Prefab<Gravity>("Gravity", 1f);
        builder.prefab_superJump = Prefab<SuperJump>("SuperJump", 1f);
        builder.prefab_superSpeed = Prefab<SuperSpeed>("SuperSpeed", 1f);
        // Themes calls its maker three times, so each world gets its own prefab, not a shared one.
        builder.prefabs_player = Themes(Runner);
        builder.prefabs_ground = Themes(GroundPiece);
        builder.prefabs_block = Themes(() => Prefab<Block>("Block", 1f));
        builder.prefabs_enemy = Themes(() => Prefab<Enemy>("Enemy", 0.8f));
        builder.prefabs_movingBlock = Themes(() => Prefab<MovingBlock>("MovingBlock", 1f));

        GameController controller = new GameObject("GameController").AddComponent<GameController>();
        controller.worldBuilder = builder;
        controller.levelCompletePanel = Panel("LevelCompletePanel", false);
        controller.gameWinPanel = Panel("GameWinPanel", false);
        // Both panels start hidden. Their buttons are both named "Levels", and click finds
        // whichever is in view.
        AddButton(controller.levelCompletePanel, "Levels", controller.LoadLevelSelect);
        AddButton(controller.gameWinPanel, "Levels", controller.LoadLevelSelect);

        SoundController sound = new GameObject("SoundController").AddComponent<SoundController>();
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        // Clips have only names, which PlayOneShot prints with the pitch and volume.
        sound.jump = new AudioClip { name = "jump" };
        sound.levelComplete = new AudioClip { name = "levelComplete" };
        sound.death = new AudioClip { name = "death" };
        sound.click = new AudioClip { name = "click" };
        sound.gravity = new AudioClip { name = "gravity" };

        SimpleInfiniteParallax parallax = new GameObject("Parallax").AddComponent<SimpleInfiniteParallax>();
        parallax.parent = cameraObject.transform;
        parallax.depth = 0.5f;
        parallax.layerSprite = new GameObject("BackgroundLayer");
        // The layer gets a size through its renderer's bounds but has no sprite.
        parallax.layerSprite.AddComponent<SpriteRenderer>().bounds.size = new Vector3(20f, 12f, 0f);
    }

    private static GameObject Panel(string name, bool shown)
    {
        GameObject panel = new GameObject(name);
        // A hidden panel hides its child buttons too, since activeInHierarchy looks up the
        // parents.
        panel.SetActive(shown);
        panels.Add(panel);
        return panel;
    }

    private static Button AddButton(GameObject panel, string name, Action onClick)
    {
        GameObject buttonObject = new GameObject(name);
        // With a null panel the button stays at the top level, in view until the scene changes.
        buttonObject.transform.SetParent(panel?.transform);
        buttonObject.AddComponent<Image>();
        Button button = buttonObject.AddComponent<Button>();
        button.onClick = onClick;
        return button;
    }

    private static List<Button> WorldButtons(int world, Action<int> load)
    {
        // Each lambda captures its own level, since level is the Select parameter. For example,
        // "3-7" calls load(7).
        return Enumerable.Range(1, 7).Select(level => AddButton(null, world + "-" + level, () => load(level))).ToList();
    }

    private static GameObject[] Blanks(string name)
    {
        // The names run from name + 1 to name + 7, for example "Detail 2-5".
        return Enumerable.Range(1, 7).Select(level => new GameObject(name + level)).ToArray();
    }

    /** Level W-L from the file W-L.txt: a character a tile, top row first, the bottom row at y = 0. */
    private static Tilemap[] Tilemaps(int world)
    {
        return Enumerable.Range(1, 7).Select(level =>
        {
            Tilemap tilemap = new GameObject(world + "-" + level).AddComponent<Tilemap>();
            string path = Path.Combine(levels, world + "-" + level + ".txt");
            // A missing file leaves that level's tilemap empty instead of failing.
            string[] rows = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            for (int row = 0; row < rows.Length; row++)
            {
                for (int x = 0; x < rows[row].Length; x++)
                {
                    // Characters not in the list, such as spaces or dots, leave the cell empty.
                    int tile = characters.IndexOf(rows[row][x]);
                    if (tile >= 0)
                    {
                        // In a 10-row file, row 0 lands at y 9 and the last row at y 0. Rows may
                        // differ in length.
                        tilemap.SetTile(new Vector3Int(x, rows.Length - 1 - row, 0), tiles[tile]);
                    }
                }
            }
            return tilemap;
        }).ToArray();
    }

    /** A prefab with its box and a blank sprite. */
    private static T Prefab<T>(string name, float size) where T : Component, new()
    {
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<ColliderBox>().size = new Vector2(size, size);
        prefab.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        // The object is unlisted before T is added, so T is never woken or updated on the prefab
        // itself. Only its clones run.
        Host.Prefab(prefab);
        return prefab.AddComponent<T>();
    }

    /** One for each world's theme. */
    private static T[] Themes<T>(Func<T> make)
    {
        return new[] { make(), make(), make() };
    }

    /** Speeds per step: a plain jump clears about two tiles. */
    private static Player Runner()
    {
        Player runner = Prefab<Player>("Luma", 0.8f);
        runner.runSpeed = 0.1f;
        runner.jumpSpeed = 0.3f;
        return runner;
    }

    private static Ground GroundPiece()
    {
        Ground ground = Prefab<Ground>("Ground", 1f);
        // The first sprite stays the blank "Ground" until NineTile.Set picks a piece.
        ground.gameObject.AddComponent<NineTile>().sprites = pieces.Select(name => new Sprite { name = name }).ToArray();
        return ground;
    }
}
