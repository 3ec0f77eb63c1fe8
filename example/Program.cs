// The start of the game here. It does the Unity engine's part and no more: builds the menu (scene 0)
// and the map (scene 1) as the game's scenes hold them, runs their frames and feeds them the
// commands typed on standard input, printing the state after each.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using TM = TMPro;

/// <summary>
/// Hosts the game as the engine would: scenes, frames, taps, drags and the back key.
/// </summary>
public class Host
{
    /// <summary>
    /// Index of the scene last loaded. load sets it and the tests compare it. Only 0 and 1 get
    /// built objects. Any other index, such as 3, keeps only objects marked by DontDestroyOnLoad.
    /// </summary>
    public int scene;
    /// <summary>
    /// Behaviours that have had Awake, and below it those that have had Start. HashSet.Add returns
    /// false for one already present, which is how awake() and frame() pick out each behaviour
    /// once.
    /// </summary>
    private readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
    private readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    /// <summary>
    /// Made with its object the first time this Host builds the menu and reused afterwards. state()
    /// reads the settings from it.
    /// </summary>
    private GameManager gameManager;

    /// <summary>
    /// Engine state is static, so each Host resets it before loading the menu. The tests rely on
    /// this, making a fresh Host for each restart while PlayerPrefs, kept in a file, carries the
    /// settings across.
    /// </summary>
    public Host()
    {
        GameObject.all.Clear();
        Application.quitRequested = false;
        Application.levelRequested = -1;
        Screen.width = 1024;
        Screen.height = 768;
        // With 0.1 s frames, the ten frames of idle() make one second of game time. The
        // constructor's idle means Awake, Start and a second of updates have all run before the
        // first state is printed.
        Time.deltaTime = 0.1f;
        load(0);
        idle();
    }

    /// <summary>
    /// First object in creation order with that name, shown or hidden. It is null when there is
    /// none.
    /// </summary>
    public GameObject find(string name)
    {
        return GameObject.all.FirstOrDefault(o => o.name == name);
    }

    /// <summary>
    /// Runs one command; returns the state after a second of idle frames, or what went wrong.
    /// </summary>
    public string run(string line)
    {
        // Runs of spaces count as one. An empty line leaves no words, so command is null and falls
        // through to the unknown case.
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // Every word after the command is read as a number in the invariant culture, with NaN for
        // one that isn't. For "drag 512 280 300 700" this gives 512, 280, 300, 700.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        string command = words.FirstOrDefault();
        if (command == "tap" && words.Length == 2)
        {
            GameObject target = find(words[1]);
            // A hidden object can't be tapped. With no camera, as in scene 3, there is no screen
            // point to tap.
            if (target == null || !target.activeInHierarchy || Camera.main == null)
            {
                return "no " + words[1] + " on the screen\n";
            }
            // Converts world to pixels, so the tap lands on the object's centre. With the camera
            // at the origin, size 3.6 and aspect 1024/768, play at (0, -1) maps to (512, 277.33).
            Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
            // A tap is two frames: press and hold, then release at the same point.
            frame(point, true, true, false);
            frame(point, false, false, true);
        }
        else if (command == "drag" && numbers.Length == 4 && !numbers.Any(float.IsNaN))
        {
            frame(new Vector3(numbers[0], numbers[1], 0), true, true, false);
            // Four held frames, each a quarter of the way. drag 700 700 500 600 passes (650, 675),
            // (600, 650), (550, 625) and (500, 600), then releases there.
            for (int i = 1; i <= 4; i++)
            {
                frame(new Vector3(numbers[0] + (numbers[2] - numbers[0]) * i / 4, numbers[1] + (numbers[3] - numbers[1]) * i / 4, 0), false, true, false);
            }
            frame(new Vector3(numbers[2], numbers[3], 0), false, false, true);
        }
        else if (command == "back" && words.Length == 1)
        {
            // The pointer stays where it was and no button is held, so only the back key acts this
            // frame.
            frame(Input.mousePosition, false, false, false, KeyCode.Escape);
        }
        else
        {
            // Also reached by a known command with the wrong words, such as tap with no name or
            // drag with a word that isn't a number.
            return "unknown command: " + line + "\n";
        }
        // A second of idle frames lets a fade or load the command started go on before the state
        // is read.
        idle();
        return state();
    }

    /// <summary>
    /// One frame: Awake and Start where due, then Update, LateUpdate and OnGUI, then a requested
    /// scene load.
    /// </summary>
    public void frame(Vector3 pointer, bool down, bool held, bool up, KeyCode key = KeyCode.None)
    {
        // The Input getters return these statics, and they hold until the next frame sets them.
        Input.mousePosition = pointer;
        Input.buttonDown = down;
        Input.button = held;
        Input.buttonUp = up;
        Input.keyDown = key;
        // Behaviours added during the last frame, such as a new SceneAnimator, are woken here at
        // the start of this one.
        awake();
        // behaviours() returns a list made before the loop, so objects made inside Start wait for
        // a later frame.
        foreach (MonoBehaviour behaviour in behaviours().Where(b => started.Add(b)))
        {
            call(behaviour, "Start");
        }
        foreach (string method in new[] { "Update", "LateUpdate", "OnGUI" })
        {
            // The list is taken again for each message. An object hidden in Update gets no
            // LateUpdate or OnGUI, and a behaviour not yet started waits for the next frame.
            foreach (MonoBehaviour behaviour in behaviours().Where(started.Contains))
            {
                call(behaviour, method);
            }
        }
        // A load requested during the frame waits until all messages have run on the old scene.
        // The request is then cleared so the load happens once.
        if (Application.levelRequested >= 0)
        {
            load(Application.levelRequested);
            Application.levelRequested = -1;
        }
    }

    public string state()
    {
        // Once quit is requested, nothing else is reported.
        if (Application.quitRequested)
        {
            return "the game quit\n";
        }
        StringBuilder text = new StringBuilder("scene " + scene + "\n");
        if (Camera.main != null)
        {
            // Values go through number(), so 3.6 prints as 3.6 and -1.6000001 as -1.6.
            text.Append("camera " + at(Camera.main.transform.position) + " size " + number(Camera.main.orthographicSize) + "\n");
        }
        // Lists active objects in creation order. A rotation other than 0, a scale other than 1, a
        // sprite and a text are added only when present, and a text's line breaks print as " / ".
        foreach (GameObject o in GameObject.all.Where(o => o.activeInHierarchy))
        {
            text.Append(o.name + " " + at(o.transform.position));
            if (o.transform.eulerAngles.z != 0)
            {
                text.Append(" rotation " + number(o.transform.eulerAngles.z));
            }
            if (o.transform.localScale.x != 1)
            {
                text.Append(" scale " + number(o.transform.localScale.x));
            }
            SpriteRenderer renderer = o.GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.sprite != null)
            {
                text.Append(" sprite " + renderer.sprite.name);
            }
            TM.TextMeshPro label = o.GetComponent<TM.TextMeshPro>();
            if (label != null)
            {
                text.Append(" text \"" + label.text.Replace("\n", " / ") + "\" font " + label.font?.name + " " + label.fontStyle);
            }
            text.Append("\n");
        }
        return text.Append("language " + gameManager.SETTING_LANGUAGE + ", music " + (gameManager.SETTING_MUSIC_ENABLED ? "on" : "off") +
            (gameManager.menuMusic.isPlaying ? " (playing)" : " (silent)") + ", sound " + (gameManager.SETTING_SOUND_ENABLED ? "on" : "off") + "\n").ToString();
    }

    public void idle()
    {
        // Frames with no button, the pointer left where it was.
        for (int i = 0; i < 10; i++)
        {
            frame(Input.mousePosition, false, false, false);
        }
    }

    private void load(int index)
    {
        // Objects marked by DontDestroyOnLoad survive, so a SceneAnimator in mid-fade goes on
        // fading in the new scene.
        GameObject.all.RemoveAll(o => !o.kept);
        scene = index;
        // Scenes 0 and 1 each get a new camera at the origin, 3.6 world units from centre to top
        // edge.
        Camera camera = index <= 1 ? make("Main Camera", 0, 0).AddComponent<Camera>() : null;
        if (camera != null)
        {
            camera.orthographicSize = 3.6f;
        }
        MapScene map = index == 1 ? buildMap(camera) : null;
        if (index == 0)
        {
            buildMenu(camera);
        }
        // Awake for the new scene runs at once, before the next frame starts its behaviours.
        awake();
        // The map's zoom clip has played once the map is loaded.
        map?.onZoomAnimationFinished();
    }

    private void buildMenu(Camera camera)
    {
        // Only a Host's first menu makes the manager. Later menus reuse the one held in
        // gameManager.
        if (gameManager == null)
        {
            GameObject managerObject = make("GameManager", 0, 0);
            gameManager = managerObject.AddComponent<GameManager>();
            gameManager.menuMusic = managerObject.AddComponent<AudioSource>();
            gameManager.clickSound = managerObject.AddComponent<AudioSource>();
        }
        MenuScene menu = camera.gameObject.AddComponent<MenuScene>();
        menu.sunTransform = make("sun", -3.5f, 2.5f).transform;
        GameObject flag = button("flag", -4, 3, null, 1, 1);
        menu.flagSpriteRenderer = sprite(flag, "gb", 0.5f);
        menu.animFlag = flag.AddComponent<Animator>();
        GameObject play = button("play", 0, -1, null, 3, 1.2f);
        menu.playButton1 = sprite(play, null, 1.5f);
        menu.playButtonCollider = play.GetComponent<BoxCollider2D>();
        menu.settingsBar = make("settingsBar", 4, 0);
        sprite(menu.settingsBar, "settingsBar", 0.6f);
        Transform bar = menu.settingsBar.transform;
        menu.animSettings = button("settings", 0, 1.2f, bar, 1, 1).AddComponent<Animator>();
        menu.musicRenderer = sprite(button("music", 0, 0, bar, 1, 1), "musicON", 0.5f);
        menu.soundRenderer = sprite(button("sound", 0, -1.2f, bar, 1, 1), "soundON", 0.5f);
        menu.musicON = menu.musicRenderer.sprite;
        menu.soundON = menu.soundRenderer.sprite;
        menu.musicOFF = new Sprite { name = "musicOFF" };
        menu.soundOFF = new Sprite { name = "soundOFF" };
        menu.animInfo = button("credit", -4, -3, null, 1, 1).AddComponent<Animator>();
        menu.creditsWindow = make("credits", 0, 0);
        menu.infoText = label("info", 0, 0, menu.creditsWindow.transform, "");
        menu.languagesWindow = make("languages", -3, 0);
        menu.selectLanguageText = label("selectLanguage", 0, 3, menu.languagesWindow.transform, "");
        // Stacked down the window 0.7 apart, from y 2.1 for the first to -2.1 for the seventh.
        string[] codes = { "gb", "pl", "ru", "sp", "de", "it", "tl" };
        for (int i = 0; i < codes.Length; i++)
        {
            button(codes[i], 0, 2.1f - 0.7f * i, menu.languagesWindow.transform, 0.6f, 0.6f);
        }
        // Each name must be a public field of MenuScene, because GetField returns null for a
        // missing one and SetValue then throws. These are the flags' sprites and need not match
        // the button codes above.
        foreach (string flagName in new[] { "gb", "pl", "es", "tl", "ru", "it", "de" })
        {
            typeof(MenuScene).GetField(flagName).SetValue(menu, new Sprite { name = flagName });
        }
    }

    private MapScene buildMap(Camera camera)
    {
        MapScene map = camera.gameObject.AddComponent<MapScene>();
        camera.gameObject.AddComponent<Animator>();
        map.worldsLayer = make("worlds", 0, 0);
        string[] worlds = { "mountains", "docks", "city", "snowland", "forest", "bonus" };
        for (int i = 0; i < worlds.Length; i++)
        {
            // Worlds stand 3 apart from x -3 to 12, alternately low and high. The bonus world, the
            // sixth, sits at (12, -1).
            GameObject world = button(worlds[i], -3 + 3 * i, i % 2 == 0 ? -1 : 1.5f, map.worldsLayer.transform, 2, 1.5f);
            // MapScene needs a public field for each world name and for each name plus "Text", or
            // SetValue throws on the null that GetField returns.
            typeof(MapScene).GetField(worlds[i]).SetValue(map, world.AddComponent<WorldTextButton>());
            // "mountains" becomes "Mountains".
            string sceneText = char.ToUpper(worlds[i][0]) + worlds[i].Substring(1);
            typeof(MapScene).GetField(worlds[i] + "Text").SetValue(map, label(worlds[i] + "Text", 0, -1, world.transform, sceneText));
        }
        map.bonusInfoText = label("bonusInfo", 12, 0, map.worldsLayer.transform, "Bonus levels");
        // Parented to the camera, so it moves with it, since a child's position is its parent's
        // plus its own.
        map.backButton = button("back", 4, -3, camera.transform, 1, 1);
        sprite(map.backButton, "back", 0.5f);
        GameObject window = make("levelWindow", 0, 0, camera.transform);
        map.levelSelectionWindow = window.AddComponent<LevelSelectionWindow>();
        map.levelSelectionWindow.titleText = label("title", 0, 2.5f, window.transform, "");
        map.levelSelectionWindow.levelOpen = new Sprite { name = "levelOpen" };
        map.levelSelectionWindow.levelLocked = new Sprite { name = "levelLocked" };
        // Ten level icons in two rows of five, 1.6 apart. level8 (i = 7) sits at (0, -0.8) in the
        // window. They have no collider.
        map.levelSelectionWindow.levelButtons = Enumerable.Range(0, 10)
            .Select(i => sprite(make("level" + (i + 1), -3.2f + 1.6f * (i % 5), 0.8f - 1.6f * (i / 5), window.transform), null, 0.6f)).ToArray();
        button("close", 3.8f, 2.8f, window.transform, 0.8f, 0.8f);
        // Hides its children too, since activeInHierarchy looks up through the parents.
        window.SetActive(false);
        map.popup = make("popup", 0, 0, camera.transform);
        map.popup.SetActive(false);
        return map;
    }

    private static GameObject make(string name, float x, float y, Transform parent = null)
    {
        GameObject made = new GameObject(name);
        // The parent is set first, so x and y are taken relative to it.
        made.transform.parent = parent;
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    private static GameObject button(string name, float x, float y, Transform parent, float width, float height)
    {
        GameObject made = make(name, x, y, parent);
        // The box is centred on the object. Physics2D.Raycast hits it when the point is within
        // half the width and half the height of its position.
        made.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return made;
    }

    private static SpriteRenderer sprite(GameObject target, string spriteName, float halfWidth)
    {
        SpriteRenderer renderer = target.AddComponent<SpriteRenderer>();
        // A null name leaves the sprite empty for scene code to fill in, as for play.
        renderer.sprite = spriteName == null ? null : new Sprite { name = spriteName };
        // Bounds stand in for the art's size, and backButtonSitsInsideTheRightEdge reads them.
        renderer.bounds = new Bounds { extents = new Vector3(halfWidth, halfWidth, 0) };
        return renderer;
    }

    private static TM.TextMeshPro label(string name, float x, float y, Transform parent, string text)
    {
        TM.TextMeshPro made = make(name, x, y, parent).AddComponent<TM.TextMeshPro>();
        made.text = text;
        made.font = new TM.TextMeshProFont { name = "default" };
        return made;
    }

    private void awake()
    {
        foreach (MonoBehaviour behaviour in behaviours().Where(b => awoken.Add(b)))
        {
            call(behaviour, "Awake");
        }
    }

    private static List<MonoBehaviour> behaviours()
    {
        // Enabled MonoBehaviours on active objects, in creation order. Animator and AudioSource
        // are Behaviours but not MonoBehaviours, so they get no messages.
        return GameObject.all.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
    }

    /// <summary>
    /// Calls an engine message by name, as Unity does, on the behaviour's class or a base of it.
    /// </summary>
    private static void call(MonoBehaviour behaviour, string method)
    {
        // Walks up from the runtime class, stopping before MonoBehaviour, and calls the first
        // method of that name declared along the way, private ones included, with no arguments. A
        // subclass's own Update therefore hides BaseScene's, and a class with no such method gets
        // nothing.
        for (System.Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            System.Reflection.MethodInfo found = type.GetMethod(method, System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (found != null)
            {
                found.Invoke(behaviour, null);
                return;
            }
        }
    }

    private static string at(Vector3 v)
    {
        return "(" + number(v.x) + ", " + number(v.y) + ")";
    }

    private static string number(float value)
    {
        // At most two decimals and no trailing zeros: 277.333 prints as 277.33 and 2.0 as 2.
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}

public static class Program
{
    public static void Main()
    {
        Host host = new Host();
        System.Console.Write(host.state());
        string line;
        // Quit is checked before each read, so input after the quitting command is never read.
        while (!Application.quitRequested && (line = System.Console.ReadLine()) != null)
        {
            System.Console.Write(host.run(line));
        }
    }
}
