// Stand-in for the Unity player: builds in code the objects each scene holds, with the inspector
// values wired, runs frames, and delivers the taps, contacts and button clicks the user types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects in code, keeps them by name for the text commands, and drives Engine
/// one frame at a time; the tests reuse Register, Run, Wait, Touch, Click and the frame length.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds per simulated frame before time scaling: Wait(1) runs 50 frames and the tap command
    /// runs exactly one.
    /// </summary>
    public const float frame = 0.02f;
    /// <summary>
    /// Maps names to objects for the loaded scene only. Build empties it first, and Make overwrites
    /// an entry when a name repeats, so the last object made under a name wins.
    /// </summary>
    public static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    public static void Main()
    {
        // Application.LoadLevel calls the loader straight away, so the loader has to be set before
        // the first load.
        Register();
        Application.LoadLevel("mainMenu");
        string line;
        // Reading stops at the end of input or at a line that trims to "quit".
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // An exception from any command is printed and the loop goes on, so "wait x" prints
            // the parse error instead of ending the run.
            try { Run(line.Trim()); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    public static void Register() => Application.loader = Build;

    public static void Run(string line)
    {
        // With a limit of 2, the first word is the command and the rest stays whole: "touch
        // life_back" gives command "touch" and argument "life_back". A blank line gives no words
        // and does nothing.
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "": break;
            // The number is read with the invariant culture, so "0.5" parses whatever the
            // machine's locale is.
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            // Only this frame sees Input.tap set, because Engine.Frame clears it at the end, so
            // one tap makes one press.
            case "tap": Engine.Frame(frame, true); break;
            case "touch": Touch(arg); break;
            case "click": Click(arg); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole frames: 0.38 s is 19 frames and 1 s is 50, and anything under 0.01 s
        // runs none. While Time.timeScale is 0 the frames still run but carry no scaled time.
        for (int i = 0; i < Math.Round(seconds / frame); i++) Engine.Frame(frame);
    }

    /// <summary>The player's collider enters the trigger of the object named, as the physics would report it.</summary>
    public static void Touch(string name)
    {
        // An unknown name leaves other null, and the ?. below keeps the collider null, so the
        // command only prints "no contact".
        objects.TryGetValue(name, out GameObject other);
        objects.TryGetValue("player", out GameObject player);
        Collider2D coll = other?.GetComponent<Collider2D>();
        // A disabled collider or an inactive object gets no contact, so a hidden body such as
        // life_back must be made active before it can be touched.
        if (coll != null && coll.enabled && other.activeSelf && player != null && player.activeSelf)
            Engine.Send(player.GetComponent<c_jump>(), "OnTriggerEnter2D", coll);
        else
            Console.WriteLine("no contact with " + name);
    }

    /// <summary>A UI button press: calls the public method of that name on the scene's behaviours.</summary>
    public static void Click(string method)
    {
        // The method must be public, parameterless and declared on the behaviour's own type, so
        // inherited names such as ToString never match. The first match in Engine.Behaviours order
        // wins: awake behaviours come before those still waiting for their first frame.
        MonoBehaviour target = Engine.Behaviours.FirstOrDefault(b =>
            b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes) != null);
        if (target == null)
            Console.WriteLine("no button calls " + method);
        else
            Engine.Send(target, method);
    }

    public static void Show()
    {
        // The GUI object is built in both scenes, so these lines print in either one. The player
        // and the bodies below exist only in gameplay, hence the early return.
        var gui = objects["GUI"].GetComponent<GUI_script>();
        Console.WriteLine("scene " + Application.loadedLevelName + ", time scale " + Time.timeScale + ", HUD " + gui.star_text.text);
        Console.WriteLine("popup " + State(gui.popup_panel) + "; end screen " + State(gui.endScreen_panel) + ": " + gui.es_score.text + " / " + gui.es_highScoreText.text);
        if (!objects.TryGetValue("player", out GameObject player))
            return;
        var jump = player.GetComponent<c_jump>();
        Console.WriteLine("life markers " + string.Join(" ", jump.lives.Select(l => l.activeSelf ? "shown" : "-")) + ", can_click " + jump.can_click
            + ", player_died " + jump.player_died + ", fill " + objects["fill_bar"].GetComponent<Image>().fillAmount.ToString("0.##"));
        // All these bodies are built alongside the player, so the lookups cannot miss once the
        // player has been found.
        foreach (string name in new[] { "player", "star", "life_back", "lazer", "lazer2", "lazer3", "lazer_down" })
            Console.WriteLine(name + " at " + objects[name].transform.position + ", " + State(objects[name]));
        // Enumerating a Transform yields its children, so this lists whatever walls the boundary
        // object holds.
        foreach (Transform wall in objects["boundary"].transform)
            Console.WriteLine("wall " + wall.name + " at " + wall.position + ", scale " + wall.localScale);
    }

    static string State(GameObject o) => o.activeSelf ? "active" : "inactive";

    /// <summary>
    /// Registers the object under its name; active false is for bodies the scene starts hidden.
    /// </summary>
    static GameObject Make(string name, bool active = true)
    {
        var o = new GameObject(name);
        o.SetActive(active);
        objects[name] = o;
        return o;
    }

    /// <summary>An object the player can touch: placed, with a trigger collider.</summary>
    static GameObject Body(string name, float x, float y, bool active = true)
    {
        GameObject o = Make(name, active);
        o.transform.position = new Vector3(x, y);
        o.AddComponent<BoxCollider2D>();
        return o;
    }

    /// <summary>
    /// A clip carries only its name, which AudioSource prints as "sound: name".
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>The scene loader: what the Unity scene of that name holds.</summary>
    static void Build(string scene)
    {
        // LoadLevel has already emptied Engine's lists; this drops the old names so that lookups
        // cannot reach objects of the previous scene.
        objects.Clear();
        // With orthographic size 8 on a 480x800 screen, the camera at the origin sees y from -8 to
        // 8 and x from -4.8 to 4.8 (8 × 480 / 800). The lasers at y 12 and lazer_down at x 12
        // therefore start out of view.
        Screen.width = 480;
        Screen.height = 800;
        GameObject cam = Make("Main Camera");
        // Camera.main finds the camera by this tag.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 8;

        // The GUI with its audio and buttons, and the GPGDemo, are built in both scenes;
        // everything after the return exists only in gameplay.
        var gui = Make("GUI").AddComponent<GUI_script>();
        gui.source = Make("source").AddComponent<AudioSource>();
        gui.s_star = Clip("s_star");
        gui.s_life = Clip("s_life");
        gui.s_die = Clip("s_die");
        gui.s_jump = Clip("s_jump");
        gui.popup_panel = Make("popup_panel");
        gui.endScreen_panel = Make("endScreen_panel", false);
        gui.star_text = Make("star_text").AddComponent<Text>();
        gui.star_text.text = "score : 0";
        gui.es_score = Make("es_score").AddComponent<Text>();
        gui.es_highScoreText = Make("es_highScoreText").AddComponent<Text>();
        gui.es_highScoreText.gameObject.AddComponent<Animator>();
        gui.pause_button = Make("pause_button").AddComponent<Button>();
        gui.mainMenu_button = Make("mainMenu_button").AddComponent<Button>();
        gui.play_button = Make("play_button").AddComponent<Button>();
        gui.restart_button = Make("restart_button").AddComponent<Button>();
        gui.es_mainMenuButton = Make("es_mainMenuButton").AddComponent<Button>();
        gui.es_restartButton = Make("es_restartButton").AddComponent<Button>();
        // The board that scores are reported to; one test blanks it to make the report fail.
        Make("GPG").AddComponent<GPGDemo>().leaderboard = "stars_leaderboard";
        if (scene != "gameplay")
            return;

        Body("base", 0, -6);
        GameObject player = Body("player", 0, -5);
        player.AddComponent<Animator>();
        var jump = player.AddComponent<c_jump>();
        jump.touched_star = true;
        // The star, life_back and the three lasers start inactive, and Body gives each a trigger
        // collider; only the star carries the "star" tag.
        jump.star = Body("star", 0, 3, false);
        jump.star.tag = "star";
        jump.star.AddComponent<Animator>();
        jump.life_back = Body("life_back", 0, 4.6f, false);
        jump.life_back.AddComponent<Animator>();
        jump.lazer = Body("lazer", 0, 12, false);
        jump.lazer2 = Body("lazer2", 0, 12, false);
        jump.lazer3 = Body("lazer3", 0, 12, false);
        jump.lazer3.AddComponent<Animator>();
        jump.lazer_down = Body("lazer_down", 12, -7.4f);
        jump.lazer_down.AddComponent<SpriteRenderer>();
        Body("enemy_down", -3, -6).AddComponent<Animator>();
        // The three life markers start hidden.
        jump.lives = new[] { Make("life1", false), Make("life2", false), Make("life3", false) };

        // A full bar lifts the player from y -5 to the top star row, y 6.
        GameObject bar = Make("fill_bar");
        // The Image stub starts at 1, so the bar is emptied here. At fill speed 1 and 0.02 s
        // frames it gains 0.02 a frame and is full after 50 frames.
        bar.AddComponent<Image>().fillAmount = 0;
        var fill = bar.AddComponent<fill_bar_script>();
        fill.fill_speed = 1;
        // A half-full bar lifts the player 5.5 units, from y -5 to 0.5.
        fill.jump_height = 11;
        Make("boundary").AddComponent<Boundary>();
    }
}
