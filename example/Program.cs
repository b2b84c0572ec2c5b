// The start: builds what the game's scene would hold, then runs frames of game time and plays typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using TMPro.Examples;
using UnityEngine;

/// <summary>
/// Holds handles to the scene objects that Build makes, so Command and Screen reach them without
/// searching; the two maps are looked up by a command's second word, and an unknown word falls
/// through to the default case.
/// </summary>
public class Game
{
    /// <summary>
    /// Seconds of game time per Engine.Step; `wait 1` runs 1 / 0.02 = 50 frames.
    /// </summary>
    public const float frame = 0.02f;
    public GameEngine engine;
    public Upgrades upgrades;
    public tank tank;
    public GameObject coinPrefab;
    readonly Dictionary<string, GameObject> walls = new Dictionary<string, GameObject>(), tabs = new Dictionary<string, GameObject>();

    public static void Main()
    {
        Game game = Build();
        // One frame before the first screen, so every behaviour's Start has run before anything is
        // printed.
        Engine.Step(frame);
        Console.WriteLine(game.Screen());
        // Stops at end of input, where ReadLine gives null, or at `quit` with any spaces around
        // it.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            game.Command(line);
            Console.WriteLine(game.Screen());
        }
    }

    // What the scene holds, in a new scene; its scripts start on the first frame.
    public static Game Build()
    {
        // Clears first because every GameObject constructor adds itself to Engine.scene; without
        // this, a second Build, as the tests make, would keep the last scene's objects.
        Engine.Clear();
        Game game = new Game();
        GameObject menu = new GameObject("main menu"), pointsScreen = new GameObject("points screen");
        // Inactive, so tag searches and Engine.Step pass it over until something activates it.
        pointsScreen.SetActive(false);
        game.upgrades = menu.AddComponent<Upgrades>();
        game.upgrades.header = Label("header");
        game.upgrades.costTxt = Label("cost");
        game.upgrades.powerTxt = Label("power");
        foreach (string tab in new[] { "firespeed", "firepower", "coins", "offline" })
            game.tabs[tab] = new GameObject(tab + " tab") { tag = tab == "offline" ? "Untagged" : tab };
        foreach (int side in new[] { -1, 1 })
        {
            GameObject wall = new GameObject("wall") { tag = "sides" };
            // Side -1 gives the left wall at x -3.5, and side 1 gives the right wall at 3.5.
            wall.transform.position = new Vector3(3.5f * side, 0, 0);
            wall.AddComponent<Collider2D>();
            game.walls[side < 0 ? "left" : "right"] = wall;
        }

        game.coinPrefab = Prefab("coin");
        GameObject bullet = Prefab("bullet");
        bullet.AddComponent<Rigidbody2D>();
        GameObject ballPrefab = Prefab("ball");
        ballPrefab.AddComponent<Rigidbody2D>();
        ballPrefab.AddComponent<SpriteRenderer>();
        // Instantiate points any field that held its source at the copy, so a spawned ball's
        // ballpref names that ball itself, while coin still names the coin prefab, which is a
        // different object.
        ball ball = ballPrefab.AddComponent<ball>();
        ball.Tcount = ballPrefab.AddComponent<TextMeshPro>();
        // Six sprites named 0 to 5.
        ball.sprites = Enumerable.Range(0, 6).Select(i => new Sprite { name = i.ToString() }).ToList();
        ball.ballpref = ballPrefab;
        ball.coin = game.coinPrefab;

        GameObject engine = new GameObject("game engine");
        game.engine = engine.AddComponent<GameEngine>();
        game.engine.mainMenu = menu;
        game.engine.pointsMenu = pointsScreen;
        game.engine.pointsLabel = Label("points");
        game.engine.bestLabel = Label("best");
        game.engine.coinText = Label("coins");
        game.engine.ball = ballPrefab;

        GameObject tank = new GameObject("tank");
        tank.transform.position = new Vector3(0, -4, 0);
        tank.AddComponent<Collider2D>();
        game.tank = tank.AddComponent<tank>();
        game.tank.bullets = bullet;
        return game;
    }

    /// <summary>
    /// Each label is its own untagged object in the scene.
    /// </summary>
    static TextMeshProUGUI Label(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();

    // A template for Instantiate, kept out of the scene as Unity keeps prefabs.
    static GameObject Prefab(string tag)
    {
        GameObject prefab = new GameObject(tag) { tag = tag };
        // Taken out right after the constructor put it in, so Field and Engine.Step never see it;
        // only its copies enter the scene.
        Engine.scene.Remove(prefab);
        prefab.AddComponent<Collider2D>();
        return prefab;
    }

    public static GameObject[] Field(string tag) => GameObject.FindGameObjectsWithTag(tag);

    // A trigger contact, delivered to both objects as the engine's physics would.
    static void Touch(GameObject a, GameObject b)
    {
        // Each side gets the other's Collider2D, which GetComponent finds only because the walls,
        // the tank and the prefabs were each given one.
        a.SendMessage("OnTriggerEnter2D", b.GetComponent<Collider2D>());
        b.SendMessage("OnTriggerEnter2D", a.GetComponent<Collider2D>());
    }

    // Plays one typed command, then runs a frame, or the frames of `wait S`.
    public void Command(string line)
    {
        // Extra spaces give no empty words; a blank line leaves word empty, so the switch reaches
        // default and returns before word[0] is read.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = word.Length > 1 ? word[1] : "";
        // An argument that does not parse leaves number at 0, so a bare `wait` runs no frame and a
        // bare `press` presses at x 0.
        float.TryParse(arg, out float number);
        // The ball in contact is the first active one in scene order, or null when none is on the
        // field.
        GameObject one = Field("ball").FirstOrDefault(), other = null;
        int frames = 1;
        switch (word.FirstOrDefault())
        {
            case "start": engine.startGame(); break;
            case "tab" when tabs.ContainsKey(arg): upgrades.tabclick(tabs[arg]); break;
            case "upgrade": upgrades.upgrade(); break;
            // Only the pointer's x is set; Engine.Step clears the button flag at the end of the
            // one frame this command runs.
            case "press": Input.buttonDown = true; Input.mousePosition = new Vector3(number, 0, 0); break;
            case "drag": Input.mousePosition = new Vector3(number, 0, 0); break;
            case "release": Input.buttonUp = true; break;
            // Frames are rounded from seconds: 4.9 / 0.02 gives 245, and anything under half a
            // frame gives 0.
            case "wait": frames = (int)Math.Round(number / frame); break;
            case "hit": other = Field("bullet").FirstOrDefault(); break;
            case "crash": other = tank.gameObject; break;
            // A pickup touches the coin with the tank, not with a ball.
            case "pickup": one = tank.gameObject; other = Field("coin").FirstOrDefault(); break;
            case "wall" when walls.ContainsKey(arg): other = walls[arg]; break;
            case "focus": tank.gameObject.SendMessage("OnApplicationFocus", true); break;
            // Returns before the frame loop because Bench steps once itself; a missing or
            // unparsable count gives 0.
            case "bench": Bench((int)number, word.Length > 2 && int.TryParse(word[2], out int n) ? n : 0); return;
            default: Console.WriteLine("Unknown command: " + line); return;
        }
        // A wall is a collision, not a trigger, so only the ball hears it, with a contact at the
        // wall's x and the ball's y: for example (-3.5, 2) for the left wall and a ball at y 2.
        // other is set here, as the wall case matches only a known side.
        if (word[0] == "wall" && one != null)
            one.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other, contacts = new[] { new ContactPoint2D { point = new Vector2(other.transform.position.x, one.transform.position.y) } } });
        else if (other != null && one != null) Touch(one, other);
        else if (new[] { "hit", "crash", "pickup", "wall" }.Contains(word[0])) Console.WriteLine("Nothing to touch.");
        // Contacts come before the frames, so objects destroyed by a handler leave the scene at
        // the end of the first frame.
        for (int i = 0; i < frames; i++) Engine.Step(frame);
    }

    void Bench(int spawnType, int count)
    {
        // The benchmark object lands at index before, so skipping before + 1 leaves only the
        // objects created after it, during its first frame.
        int before = Engine.scene.Count;
        Benchmark03 bench = new GameObject("benchmark").AddComponent<Benchmark03>();
        bench.SpawnType = spawnType;
        bench.NumberOfNPC = count;
        bench.TheFont = new Font { name = "font", material = new Material { name = "font material" } };
        // One frame gives the benchmark its Start and Update.
        Engine.Step(frame);
        GameObject[] made = Engine.scene.Skip(before + 1).Where(g => g.GetComponent<TextMeshPro>() != null || g.GetComponent<TextMesh>() != null).ToArray();
        TextMeshPro pro = made.Select(g => g.GetComponent<TextMeshPro>()).FirstOrDefault();
        TextMesh mesh = made.Select(g => g.GetComponent<TextMesh>()).FirstOrDefault();
        // TextMeshPro is checked first, so a mix of kinds is reported as TextMeshPro with the
        // count of both; the details come from the first text found.
        Console.WriteLine(pro != null ? $"{made.Length} TextMeshPro texts at {pro.transform.position.x},{pro.transform.position.y}, one: \"{pro.text}\" size {pro.fontSize} colour {Colour(pro.color)} {pro.alignment}"
            : mesh != null ? $"{made.Length} TextMesh texts at {mesh.transform.position.x},{mesh.transform.position.y}, one: \"{mesh.text}\" size {mesh.fontSize} colour {Colour(mesh.color)} {mesh.anchor}, drawn with {mesh.GetComponent<Renderer>().sharedMaterial.name}"
            : "0 texts");
    }

    /// <summary>
    /// Bytes in r,g,b,a order, for example 255,255,0,255.
    /// </summary>
    static string Colour(Color32 c) => $"{c.r},{c.g},{c.b},{c.a}";

    public string Screen()
    {
        IEnumerable<string> balls = Field("ball").Select(b => b.GetComponent<ball>()).Select(b =>
            $"{b.Tcount.text} (sprite {b.GetComponent<SpriteRenderer>().sprite.name}, x {b.transform.position.x:0.00})");
        // Shows menu or points by whether the main menu is active, then lists each ball by its
        // count text, sprite name and x to two places.
        return $"[{(engine.mainMenu.activeSelf ? "menu" : "points")}] points {engine.pointsLabel.text}  {engine.bestLabel.text}  coins {engine.coinText.text}  "
            + $"{upgrades.header.text} cost {upgrades.costTxt.text}  tank x {tank.transform.position.x:0.00}\n"
            + $"  balls: {string.Join(", ", balls)}  bullets: {Field("bullet").Length}  coins on field: {Field("coin").Length}";
    }
}
