/*
 * Runs the game from a console over the player loop: Load registers BuildScene as build index 0
 * and builds it. Main then reads lines: "click NAME" becomes one frame with the button down over
 * the active object of that name, and "wait SECONDS" becomes whole frames of play. Screen is
 * printed after each accepted line. BuildScene wires every component field by hand, as no scene
 * file is read. Screen only reads state back, from objects active in the hierarchy, and needs Load
 * to have run, since it indexes the first PlantManager and Rotator it finds.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the Unity player's part: builds the scene in code as build index 0, loads it, and turns
/// typed lines into clicks and seconds of play, printing what the screen would show after each.
/// Art is blank: models and frames are empty GameObjects.
/// </summary>
public static class Game
{
    public static void Main()
    {
        Load();
        Console.WriteLine("lines: click NAME, wait SECONDS");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so "click   water0" still gives two words; a blank line
            // gives none and falls to the usage branch.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && words[0] == "click")
            {
                // Find gives null for a name that is unknown or sits under an inactive object, and
                // Click still plays one frame, with nothing under the mouse.
                Player.Click(Player.Find(words[1]));
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                // Play rounds to whole 0.02 s frames: "wait 1" plays 50 frames, and "wait 0.005"
                // plays none but still prints the screen. Invariant parsing makes the decimal mark
                // a dot whatever the machine's culture.
                Player.Play(seconds);
            }
            else
            {
                Console.WriteLine("lines: click NAME, wait SECONDS");
                // Skips printing, so a rejected line plays nothing and shows no screen.
                continue;
            }
            Console.WriteLine(Screen());
        }
    }

    public static void Load()
    {
        // The builder stays registered, so a later SceneManager.LoadScene(0) rebuilds through it
        // at the end of that frame.
        Player.RegisterScene(0, BuildScene);
        Player.Load(0);
    }

    public static string Screen()
    {
        PlantManager pm = Player.FindAll<PlantManager>()[0];
        string screen = "points " + pm.pointsText.GetComponent<TextMesh>().text;
        foreach (Plant p in Player.FindAll<Plant>())
        {
            // The first active model in this order names the plant; with none active, model is
            // null and the line ends in a bare space.
            GameObject model = new[] { p.evo00, p.evo01, p.evo02, p.dieing, p.dead }.FirstOrDefault(m => m.activeSelf);
            // The outline counts by its own active flag, not its parents'.
            screen += "\n" + p.gameObject.name + " " + model?.name + (p.outline.activeSelf ? " outlined" : "");
        }
        foreach (Water w in Player.FindAll<Water>())
        {
            screen += "\n" + w.gameObject.name + " water" + (w.outline.activeSelf ? " outlined" : "");
        }
        foreach (Connection c in Player.FindAll<Connection>())
        {
            screen += "\nlink " + c.objA.name + " -> " + c.objB.name;
        }
        foreach (Ship s in Player.FindAll<Ship>())
        {
            screen += "\nship " + s.waterAmount + " -> " + s.target.name + " at " + s.transform.position;
        }
        // eulerAngles grows past 360 here, so the remainder wraps it and "0.#" keeps one decimal:
        // 390 prints as 30, and 361.5 as 1.5.
        screen += "\nrotator " + (Player.FindAll<Rotator>()[0].transform.eulerAngles.x % 360).ToString("0.#", CultureInfo.InvariantCulture);
        // activeInHierarchy, as the end screen is a root built hidden.
        if (pm.endscreen.activeInHierarchy)
        {
            screen += "\n" + pm.endgametext1.GetComponent<TextMesh>().text + "\n" + pm.endgametext2.GetComponent<TextMesh>().text;
        }
        return screen;
    }

    /// <summary>
    /// What the Unity editor would hold in the scene file: plants and waters on a line under the
    /// manager, the first ones shown, those that PlantManager reveals hidden.
    /// </summary>
    public static void BuildScene()
    {
        // The hidden root keeps the ship and connection templates out of Find, FindAll and the
        // frame loop. The templates themselves stay active, so Instantiate, which copies
        // activeSelf and gives no parent, makes active clones.
        GameObject prefabs = Hidden("prefabs", null);
        GameObject ship = Child("ship", prefabs);
        ship.AddComponent<Ship>().speed = 5;
        ship.AddComponent<Collider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        GameObject connection = Child("connection", prefabs);
        connection.AddComponent<Connection>();
        connection.AddComponent<LineRenderer>();

        GameObject manager = new GameObject("manager");
        PlantManager pm = manager.AddComponent<PlantManager>();
        pm.totalpoints = 60;
        pm.connectionprefab = connection;
        pm.pointsText = Child("points", manager);
        pm.pointsText.AddComponent<TextMesh>();

        string[] names = { "water0", "bigplant0", "bigplant1", "fern0", "lettuce0", "water1", "bigplant2", "fern1", "lettuce1", "bigplant3", "fern2", "lettuce2", "lettuce3", "bigplant4", "lettuce4", "fern3", "fern4" };
        GameObject[] objects = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            objects[i] = Child(names[i], manager);
            // Two units apart on x, so the unit boxes never touch: water0 sits at 0 and bigplant0
            // at 2, and 2 × 2 exceeds 1 + 1.
            objects[i].transform.position = new Vector3(2 * i, 0, 0);
            objects[i].AddComponent<Collider>();
            objects[i].SetActive(i < 4);
            if (names[i].StartsWith("water"))
            {
                Water w = objects[i].AddComponent<Water>();
                w.outline = Hidden("outline", objects[i]);
                w.waterRate = 5;
                w.waterAmount = 50;
                w.shipPrefab = ship;
            }
            else
            {
                AddPlant(objects[i], ship);
            }
            // From index 4 on, GetField looks the field up by name; a name with no public field
            // gives null, and SetValue then throws.
            if (i >= 4)
            {
                // The objects that PlantManager reveals sit in its fields of the same name.
                typeof(PlantManager).GetField(names[i]).SetValue(pm, objects[i]);
            }
        }
        // Waters have no Plant and drop out, leaving the 15 plants in name order, hidden ones
        // included.
        pm.allplants = objects.Select(o => o.GetComponent<Plant>()).Where(p => p != null).ToArray();

        GameObject background = new GameObject("background");
        // The thin box spans z 9.95 to 10.05, clear of the unit boxes at z 0, which run from -0.5
        // to 0.5.
        background.transform.position = new Vector3(0, 0, 10);
        background.AddComponent<Collider>().size = new Vector3(100, 100, 0.1f);
        background.AddComponent<Background>().pm = pm;

        pm.endscreen = Hidden("endscreen", null);
        pm.endgametext1 = Child("endtext1", pm.endscreen);
        pm.endgametext1.AddComponent<TextMesh>();
        pm.endgametext2 = Child("endtext2", pm.endscreen);
        pm.endgametext2.AddComponent<TextMesh>();
        GameObject replay = Child("replay", pm.endscreen);
        // z -5 likewise keeps the replay box off the objects at z 0; it can be found only while
        // the end screen is active.
        replay.transform.position = new Vector3(0, 0, -5);
        replay.AddComponent<Collider>();
        replay.AddComponent<ReplayOnClick>();

        new GameObject("rotator").AddComponent<Rotator>();
    }

    static void AddPlant(GameObject go, GameObject ship)
    {
        Plant p = go.AddComponent<Plant>();
        p.outline = Hidden("outline", go);
        p.root = Child("root", go);
        // evo00 is the only model built shown, so a new plant reads evo00 in Screen.
        p.evo00 = Child("evo00", p.root);
        p.evo01 = Hidden("evo01", p.root);
        p.evo02 = Hidden("evo02", p.root);
        p.dieing = Hidden("dieing", p.root);
        p.dead = Hidden("dead", p.root);
        p.evo00multiplier = 0.8f;
        p.evo01multiplier = 0.9f;
        p.evo02multiplier = 1;
        p.limitdead = -100;
        p.limitdieing = -30;
        p.limit01 = 100;
        p.limit02 = 200;
        p.decayRate = 10;
        p.tickRate = 1;
        p.shipPrefab = ship;
        p.animator = Child("animator", go);
        // Seventeen frames: frame0 is shown and frame1 to frame16 are hidden.
        p.animator.AddComponent<Plant0Animator>().frames = Enumerable.Range(0, 17).Select(i => i == 0 ? Child("frame0", p.animator) : Hidden("frame" + i, p.animator)).ToArray();
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves a root; ?. avoids reading transform from null.
        go.transform.parent = parent?.transform;
        return go;
    }

    static GameObject Hidden(string name, GameObject parent)
    {
        GameObject go = Child(name, parent);
        go.SetActive(false);
        return go;
    }
}
