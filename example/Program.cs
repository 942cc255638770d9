/*
 * Runs the game without a screen, from a console. Main reads the level file named by the first
 * argument, and Build makes the scene objects with one cube per cell. It runs one frame so each
 * new component gets Start, then loads each cell's colour and function into its cube. Each later
 * input line becomes a simulated touch on a cube, a button click or a new demo object. Settle then
 * runs frames until the board is still, and Main prints the board in the level's own letter
 * format. Touches live in the static Input and the scene in Host, and the scripts driven by the
 * frames share both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins.Demo;

/// <summary>
/// The start: it does the host's part and no more. It builds the scene that Unity would load,
/// loads a level into its cubes and feeds a finger's touches in, one command a line:
/// `down C R`, `move C R`, `up`, `leaderboard`, `contacts`, `network`.
/// </summary>
public class Game
{
    /// <summary>
    /// Letters and Colors are parallel tables: the letter at index i names colour i, so 'O' at
    /// index 4 is (1, 0.5, 0). A letter missing from Letters gives IndexOf -1, and Colors[-1]
    /// throws.
    /// </summary>
    const string Letters = "RGBYOP";
    static readonly Color[] Colors = {
        new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1),
        new Color(1, 1, 0), new Color(1, 0.5f, 0), new Color(0.5f, 0, 1)
    };
    /// <summary>
    /// Each name becomes an empty AudioClip with that name, which is what SoundCenter.PlaySound
    /// looks clips up by.
    /// </summary>
    static readonly string[] SoundNames = { "button", "cube", "open", "trophycompleted", "trophypart", "rock", "rock1", "rock2" };

    public Cube[,] Cubes;
    public LevelController Level;
    public GameCenterButton GameCenterButton;
    Button leaderboardButton;

    /// <summary>
    /// Level rows, top row first, cells apart by spaces: a colour letter, then `+` for a button or
    /// `-` for a locked cube.
    /// </summary>
    public static Game Build(IEnumerable<string> levelRows)
    {
        // Blank rows are dropped, and repeated spaces make no empty cells.
        string[][] cells = levelRows.Where(row => row.Trim() != "")
            .Select(row => row.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        Game game = new Game();
        Host.Clear();
        new GameObject("Main Camera").AddComponent<Camera>().transform.localPosition = new Vector3(0, 0, -10);
        new GameObject("TouchInput").AddComponent<TouchInput>();
        game.Level = new GameObject("LevelController").AddComponent<LevelController>();
        // Cubes lift along the root's local y, toward the camera, and lie on its x-z plane.
        RootCube root = new GameObject("RootCube").AddComponent<RootCube>();
        root.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
        Material buttonCubeMat = new Material();
        // The grid is indexed [column, row], and its width comes from the first row alone.
        game.Cubes = new Cube[cells[0].Length, cells.Length];
        for (int row = 0; row < cells.Length; row++) {
            for (int column = 0; column < cells[row].Length; column++) {
                GameObject cubeObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                cubeObject.name = "Cube " + column + " " + row;
                cubeObject.transform.parent = root.transform;
                // Row r lies at local z = -r. For example, column 2, row 1 sits at local (2, 0,
                // -1), which the root's turn puts at world (2, -1, 0), so the file's first row
                // shows at the top.
                cubeObject.transform.localPosition = new Vector3(column, 0, -row);
                Cube cube = cubeObject.AddComponent<Cube>();
                cube.Level = game.Level;
                cube.RootCubeObject = root;
                // All cubes share this one Material instance.
                cube.ButtonCubeMat = buttonCubeMat;
                game.Cubes[column, row] = cube;
            }
        }
        GameObject sound = new GameObject("SoundCenter");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<VibrationSettings>();
        sound.AddComponent<SoundCenter>().Sounds = SoundNames.Select(name => new AudioClip { name = name }).ToArray();
        game.GameCenterButton = new GameObject("GameCenterButton").AddComponent<GameCenterButton>();
        game.leaderboardButton = new GameObject("LeaderboardButton").AddComponent<Button>();
        // The leaderboard command clicks this button, which calls Trigger with an empty list.
        game.leaderboardButton.onClick.AddListener(() => game.GameCenterButton.Trigger(new List<string>()));

        // This frame gives every component its Start before any level data is loaded.
        Host.Frame();
        for (int row = 0; row < cells.Length; row++) {
            for (int column = 0; column < cells[row].Length; column++) {
                string cell = cells[row][column];
                // Only the last character picks the function and only the first picks the colour:
                // "R+" is a red button, "G-" a locked green cube, "B" a normal blue one.
                CubeFunction function = cell.EndsWith("+") ? CubeFunction.BUTTON
                    : cell.EndsWith("-") ? CubeFunction.DISABLED : CubeFunction.NORMAL;
                game.Cubes[column, row].FromCubeData(new CubeData { color = Colors[Letters.IndexOf(cell[0])], function = function });
            }
        }
        foreach (Cube cube in game.Cubes) {
            cube.AnimateBeginState();
        }
        game.Settle();
        return game;
    }

    public void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0]) {
            case "down":
            case "move":
                // words[1] is the column and words[2] the row, matching the Cubes[column, row]
                // order.
                Cube cube = Cubes[int.Parse(words[1]), int.Parse(words[2])];
                // The touch is aimed at the cube's centre on screen, so TouchInput's raycast from
                // the camera finds that cube.
                Vector3 screen = Camera.main.WorldToScreenPoint(cube.transform.position);
                // This replaces every current touch with this single one.
                Input.SetTouches(new Touch {
                    position = new Vector2(screen.x, screen.y),
                    phase = words[0] == "down" ? TouchPhase.Began : TouchPhase.Moved
                });
                break;
            case "up":
                // Every touch ends where it last was. EndFrame then drops the ended touches after
                // the next frame has sent OnTouchUp.
                Input.SetTouches(Input.touches.Select(touch => new Touch { position = touch.position, phase = TouchPhase.Ended }).ToArray());
                break;
            case "leaderboard":
                leaderboardButton.onClick.Invoke();
                break;
            case "contacts":
                new GameObject("AddressBookDemo").AddComponent<AddressBookDemo>();
                break;
            case "network":
                new GameObject("NetworkConnectivityDemo").AddComponent<NetworkConnectivityDemo>();
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
        // Every command, unknown ones included, runs frames until the board is quiet again.
        Settle();
    }

    /// <summary>
    /// Runs frames until no cube has played for a few frames, so that a locked area that is ready
    /// has had its turn to open.
    /// </summary>
    void Settle()
    {
        // Any frame with a playing cube resets the count, so the loop ends only after three quiet
        // frames in a row. Playing, playing, quiet, quiet, quiet takes five frames, and there is
        // no upper limit.
        for (int quiet = 0; quiet < 3; quiet = Cubes.Cast<Cube>().Any(cube => cube.IsPlaying) ? 0 : quiet + 1) {
            Host.Frame();
        }
    }

    public string Board()
    {
        // Rows are joined by newlines and cells by spaces, in the same format the level file uses.
        return string.Join("\n", Enumerable.Range(0, Cubes.GetLength(1)).Select(row =>
            string.Join(" ", Enumerable.Range(0, Cubes.GetLength(0)).Select(column => {
                Cube cube = Cubes[column, row];
                string function = cube.function == CubeFunction.BUTTON ? "+" : cube.function == CubeFunction.DISABLED ? "-" : "";
                // This reverses the lookup done in Build, from colour back to letter.
                return Letters[Array.IndexOf(Colors, cube.GetColor)] + function;
            }))));
    }

    static void Main(string[] args)
    {
        // Any other arguments are ignored.
        Game game = Build(File.ReadAllLines(args[0]));
        Console.WriteLine(game.Board());
        // Input is read until it ends. Blank lines are skipped, and each other line is echoed with
        // "> " before the new board.
        for (string line; (line = Console.ReadLine()) != null;) {
            if (line.Trim() != "") {
                Console.WriteLine("> " + line);
                game.Command(line);
                Console.WriteLine(game.Board());
            }
        }
    }
}
