// The start: does the engine's part for the game. It builds each build scene from the game's own
// components as the inspector would set them (art left out), reads commands one a line, runs
// frames at a fixed 1/60 s and prints what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DrasaZoSystem;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValsaRo.ForwardDungeon;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from text commands: it registers the clickable buttons of each built scene and
/// keeps the components that Show reads; one instance stands for one run of the game.
/// </summary>
public class Program
{
    // Rows from z = 5 down to z = -1, columns from x = -1. # wall; G, K, W gold, key and sword
    // chests; every other cell is ground: s start, R rift, A and B checkpoints, E enemy, D door.
    // Room A is x <= 5, door included; room B lies beyond.
    static readonly string[] map =
    {
        "#G#########",
        "K..B..D...#",
        "#....E#...#",
        "#.....#...#",
        "#R....#####",
        "#s.A..#####",
        "#W#########",
    };

    /// <summary>
    /// Keyed by handler name, or by handler, a space and slot for slotted buttons, as in
    /// "OnClick_LoadProfil 2"; Build clears it so no key reaches an old scene.
    /// </summary>
    Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// The effects scene's objects in build order; they stay listed after being destroyed, so Show
    /// can report them so.
    /// </summary>
    List<GameObject> effects = new List<GameObject>();
    /// <summary>
    /// Set by BuildMenu and BuildDungeon and left pointing at the last built ones, so Show reads
    /// each only for its own scene index.
    /// </summary>
    UIMainMenu menu;
    UIGameController hud;
    DialogManager dialog;
    ValsaRo.ForwardDungeon.Player player;

    public static void Main()
    {
        // Commands come from standard input, one a line, until it ends or the game quits.
        new Program().Run(Console.In);
    }

    // The game's and the engine's statics as they are before anything runs.
    static readonly (FieldInfo field, object value)[] statics = typeof(GameManager).Assembly.GetTypes()
        .Concat(typeof(Engine).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>
    /// A new start holds what a new process would: those statics as they began, with new
    /// collections.
    /// </summary>
    public Program()
    {
        // A captured collection may have been filled by an earlier run, so each gets a new
        // instance of its declared type; strings are IEnumerable too, so they are excluded and
        // restored as captured.
        foreach (var (field, value) in statics)
            field.SetValue(null, value is IEnumerable and not string ? Activator.CreateInstance(field.FieldType) : value);
        // Makes float.Parse in the commands and the number formats in Show use '.' whatever the
        // machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.version = typeof(GameManager).Assembly.GetName().Version.ToString(3);
        // Engine.Load calls Build while Awake is held back, so all wiring is done before any
        // component wakes.
        Engine.buildScene = Build;
    }

    public void Run(TextReader input)
    {
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null)
            Do(line.Trim().Split(' ', 2));
        if (Engine.quit)
            Console.WriteLine("the game quit");
    }

    void Do(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "scene":
                // Loads at once and returns without a frame: Awake and OnEnable have run, but
                // Start waits for the next frame.
                Engine.Load(int.Parse(arg));
                return;
            case "axis":
                // The axis keeps this value every frame until it is set again; no frame runs here.
                Input.axes[arg.Split(' ')[0]] = float.Parse(arg.Split(' ')[1]);
                return;
            case "press":
                // Down only for the one frame run below, because Frame clears buttonsDown at its
                // end.
                Input.buttonsDown.Add(arg);
                break;
            case "click":
                if (buttons.TryGetValue(arg, out var button))
                    button.Click();
                else
                    Console.WriteLine("no button " + arg);
                break;
            case "type":
                // Sets the text directly, with no change event; the frame below is the game's
                // first chance to see it.
                menu.playerNameInputField.text = arg;
                break;
            case "wait":
                // Seconds become frames at 60 a second, rounded: "wait 0.5" runs 30 frames, "wait
                // 0.01" runs 1; a quit stops it early.
                for (int i = (int)Math.Round(float.Parse(arg) * 60); i > 0 && !Engine.quit; i--)
                    Engine.Frame();
                return;
            case "show":
                Show();
                return;
            case "":
                return;
            default:
                Console.WriteLine("unknown command " + words[0]);
                return;
        }
        if (!Engine.quit)
            Engine.Frame();
    }

    /// <summary>
    /// Index 0 is the init scene, 1 the menu, 2 the dungeon, and any other index the effects scene.
    /// </summary>
    void Build(int index)
    {
        buttons.Clear();
        effects.Clear();
        if (index == 0)
            New("LLSystem").AddComponent<LLSystem>();
        else if (index == 1)
            BuildMenu();
        else if (index == 2)
            BuildDungeon();
        else
            BuildEffects();
    }

    /// <summary>
    /// The parent setter also adds the object to the parent's child list, which Engine.Tree,
    /// GetChild and prefab copying walk.
    /// </summary>
    static GameObject New(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>An object with a box collider of the given size at a local position.</summary>
    static GameObject Body(string name, string tag, Transform parent, Vector3 position, float size, bool trigger, int layer = 0)
    {
        // A trigger box raises trigger messages in Engine.Physics and a solid one collision
        // messages; size is the full edge, 1 filling one cell.
        var go = New(name, parent);
        go.tag = tag;
        go.layer = layer;
        go.transform.localPosition = position;
        var box = go.AddComponent<BoxCollider>();
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>A button wired to the handler of that name, with its slot where it takes one.</summary>
    Button AddButton(GameObject parent, MonoBehaviour target, string handler, int slot = -1)
    {
        // The button's object is named after the handler and sits under parent, so it is clickable
        // only while parent is active.
        var button = New(handler, parent.transform).AddComponent<Button>();
        // Public methods are looked up by name alone.
        var method = target.GetType().GetMethod(handler);
        // A slot of -1 or less calls the handler with no arguments; otherwise the slot is its one
        // argument.
        button.onClick = () => method.Invoke(target, slot < 0 ? null : new object[] { slot });
        buttons[slot < 0 ? handler : handler + " " + slot] = button;
        return button;
    }

    void BuildMenu()
    {
        menu = New("UIMainMenu").AddComponent<UIMainMenu>();
        menu.versionText = New("Version", menu.transform).AddComponent<TextMeshProUGUI>();
        menu.newProfilObjects = new GameObject[3];
        menu.profilObjects = new GameObject[3];
        menu.profilButtonInfos = new UIMainMenu.ProfilButtonInfo[3];
        for (int i = 0; i < 3; i++)
        {
            menu.newProfilObjects[i] = New("New profile " + i, menu.transform);
            AddButton(menu.newProfilObjects[i], menu, "OnClick_NewGame", i);
            var profil = menu.profilObjects[i] = New("Profile " + i, menu.transform);
            menu.profilButtonInfos[i].playerNameText = New("Name", profil.transform).AddComponent<TextMeshProUGUI>();
            menu.profilButtonInfos[i].lastLaunchDateText = New("Date", profil.transform).AddComponent<TextMeshProUGUI>();
            AddButton(profil, menu, "OnClick_LoadProfil", i);
            AddButton(profil, menu, "OnClick_DeleteProfil", i);
        }
        menu.writingPlayerNamePanel = New("Name panel", menu.transform);
        menu.playerNameInputField = New("Name field", menu.writingPlayerNamePanel.transform).AddComponent<TMP_InputField>();
        menu.validatePlayerNameButton = AddButton(menu.writingPlayerNamePanel, menu, "OnClick_CreateProfil");
        AddButton(menu.writingPlayerNamePanel, menu, "OnClick_CancelCreateProfil");
        AddButton(menu.gameObject, menu, "OnClick_ExitGame");
    }

    void BuildDungeon()
    {
        var manager = New("GameManager").AddComponent<GameManager>();
        hud = New("UIGameController").AddComponent<UIGameController>();
        hud.goldCountText = New("Gold count", hud.transform).AddComponent<Text>();
        hud.keyCountText = New("Key count", hud.transform).AddComponent<Text>();
        hud.goldCountText.text = hud.keyCountText.text = "x0";
        hud.swordActionImageObject = New("Sword action", hud.transform);
        hud.swordActionBackgroundImage = New("Background", hud.swordActionImageObject.transform).AddComponent<Image>();
        hud.swordActionCountdownImage = New("Countdown", hud.swordActionImageObject.transform).AddComponent<Image>();
        // Show names the sword background colour by exact comparison with these two values.
        hud.swordActionColorOn = new Color(1, 0.8f, 0);
        hud.swordActionColorOff = Color.white;
        hud.pauseDisplay = New("Pause", hud.transform);
        foreach (var handler in new[] { "OnClick_Resume", "OnClick_Parameter", "OnClick_MainMenu", "OnClick_ExitGame" })
            AddButton(hud.pauseDisplay, hud, handler);
        dialog = New("DialogManager").AddComponent<DialogManager>();
        dialog.bubble = New("Bubble", dialog.transform);
        dialog.bubbleText = dialog.bubble.AddComponent<TextMeshProUGUI>();
        dialog.bubble.SetActive(false);
        New("DebugController").AddComponent<DebugController>();

        var camera = New("Main Camera");
        camera.tag = "MainCamera";
        // Camera.main finds this camera by its tag; CameraOnRoom keeps its height of 10 as it
        // moves it.
        camera.transform.position = new Vector3(0, 10, 0);
        camera.AddComponent<Camera>();

        // Limits as x range then z range: room A keeps the camera within x 1 to 3, z 1 to 3, while
        // room B pins it to x 7, z 3.
        Room[] rooms = { NewRoom("Room A", 1, 3, 1, 3), NewRoom("Room B", 7, 7, 3, 3) };
        // One item object per Chest.eItemType value, in enum order, each with a Shape child that
        // Show reads as child 0.
        var items = Enum.GetNames(typeof(Chest.eItemType)).Select(n => New(n + " item")).ToArray();
        foreach (var item in items)
        {
            New("Shape", item.transform);
            // Taken out of the scene, so only instantiated copies are ever found or shown.
            Engine.Prefab(item);
        }
        var start = Vector3.zero;
        for (int row = 0; row < map.Length; row++)
            for (int col = 0; col < map[row].Length; col++)
            {
                char c = map[row][col];
                // Cell to world: x is col - 1 and z is 5 - row, so 's' at row 5, col 1 lands on
                // the origin and 'D' at row 1, col 6 on (5, 0, 4).
                var position = new Vector3(col - 1, 0, 5 - row);
                // Cells past x = 5 belong to room B; the door at x = 5 stays in room A.
                var room = rooms[position.x > 5 ? 1 : 0].transform;
                if (c == '#')
                {
                    // Walls, chests and the door are solid on layer 8; ground, checkpoints and the
                    // enemy are on layer 0.
                    Body("Wall", "Wall", room, position, 1, false, 8);
                    continue;
                }
                if ("GKW".Contains(c))
                {
                    var chest = Body("", "Chest", room, position, 1, false, 8).AddComponent<Chest>();
                    // The chest's item is the enum value at the letter's index: G gives 0, K 1 and
                    // W 2.
                    chest.itemInChest = (Chest.eItemType)"GKW".IndexOf(c);
                    chest.gameObject.name = chest.itemInChest + " chest";
                    chest.itemsPrefabs = items;
                    chest.itemSpawnPosition = New("Item spawn", chest.transform).transform;
                    chest.shapeTransform = New("Shape", chest.transform).transform;
                    chest.chestUpParent = New("Lid", chest.shapeTransform).transform;
                    chest.pointLight = New("Light", chest.transform).AddComponent<Light>();
                    continue;
                }
                // Every cell that is not a wall or chest gets a ground trigger, including those
                // under the start, door, enemy, rift or checkpoint.
                Body("Ground", "Ground", room, position, 1, true).AddComponent<Ground>();
                if (c == 's')
                    start = position;
                else if (c == 'D')
                {
                    // 1.4 wide, so the door's box reaches 0.2 into each neighbouring cell.
                    var door = Body("Door", "DoorKey", room, position, 1.4f, false, 8).AddComponent<Door>();
                    door.col = door.GetComponent<BoxCollider>();
                    door.leftDoor = New("Left door", door.transform).transform;
                    door.rightDoor = New("Right door", door.transform).transform;
                }
                else if (c == 'E')
                {
                    var enemy = Body("Enemy", "Enemy", room, position, 1.4f, false).AddComponent<Enemy>();
                    enemy.col = enemy.GetComponent<BoxCollider>();
                    enemy.shapeObject = New("Shape", enemy.transform);
                    enemy.life = 2;
                }
                else if (c == 'R')
                {
                    var rift = New("Rift", room).AddComponent<GroundRift>();
                    rift.tag = "Rift";
                    rift.transform.localPosition = position;
                    // A sphere trigger of the default radius 0.5, which Engine.Physics treats as
                    // its one-unit bounding box.
                    rift.col = rift.gameObject.AddComponent<SphereCollider>();
                    rift.col.isTrigger = true;
                    rift.riftTransforms = Enumerable.Range(1, 3).Select(i => New("Piece " + i, rift.transform).transform).ToList();
                }
                else if (c == 'A' || c == 'B')
                {
                    var flag = Body("Checkpoint " + c, "Flag", room, position, 1, true).AddComponent<Checkpoint>();
                    flag.meshRenderer = flag.gameObject.AddComponent<MeshRenderer>();
                    flag.activeColor = new Color(0, 1, 0);
                }
            }
        foreach (var room in rooms)
        {
            // Each room owns the rifts and enemies that are its direct children; all are active
            // now, so FindObjectsOfType sees each.
            room.rifts = Object.FindObjectsOfType<GroundRift>().Where(r => r.transform.parent == room.transform).ToArray();
            room.enemies = Object.FindObjectsOfType<Enemy>().Where(e => e.transform.parent == room.transform).ToArray();
        }

        player = New("Player").AddComponent<ValsaRo.ForwardDungeon.Player>();
        player.transform.position = start;
        // The Rigidbody lets the player's colliders make contacts, as Engine.Physics skips pairs
        // where neither side has one.
        player.rb = player.gameObject.AddComponent<Rigidbody>();
        var body = player.gameObject.AddComponent<BoxCollider>();
        body.size = Vector3.one * 0.5f;
        player.col = body;
        player.bodyTransform = New("Body", player.transform).transform;
        // The sword is a 3-unit trigger that finds the player's Rigidbody through
        // GetComponentInParent, so Physics never pairs it with the player's body.
        player.playerSwordObject = Body("Sword", "PlayerSword", player.transform, Vector3.zero, 3, true);
        player.cameraOnRoom = camera.AddComponent<CameraOnRoom>();
        player.speed = 5;
        manager.player = player;
    }

    static Room NewRoom(string name, float minX, float maxX, float minZ, float maxZ)
    {
        var room = New(name).AddComponent<Room>();
        room.limitCameraPosX = new Vector2(minX, maxX);
        room.limitCameraPosZ = new Vector2(minZ, maxZ);
        return room;
    }

    void BuildEffects()
    {
        Effect("CFX_AutoDestructShuriken", 1).AddComponent<CFX_AutoDestructShuriken>();
        Effect("CFX_AutoDestructShuriken OnlyDeactivate", 1).AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
        Effect("CFX_AutoRotate").AddComponent<CFX_AutoRotate>().rotation = new Vector3(0, 90, 0);
        // The orbiting camera starts 10 units behind a centre at the origin.
        var orbit = Effect("CFX_Demo_RotateCamera").AddComponent<CFX_Demo_RotateCamera>();
        orbit.transform.position = new Vector3(0, 0, -10);
        orbit.rotationCenter = New("Rotation center").transform;
        Effect("DestroyParticle", 0.5f).AddComponent<DestroyParticle>();
    }

    GameObject Effect(string name, float particleDuration = 0)
    {
        var go = New(name);
        // Only effects with a duration get a ParticleSystem, which counts as alive for that many
        // seconds from its OnEnable.
        if (particleDuration > 0)
            go.AddComponent<ParticleSystem>().duration = particleDuration;
        effects.Add(go);
        return go;
    }

    /// <summary>
    /// Two decimals a component, as in (0.00, 10.00, 3.00).
    /// </summary>
    static string V(Vector3 v) => $"({v.x:0.00}, {v.y:0.00}, {v.z:0.00})";

    void Show()
    {
        // A scene requested during the last frame has already loaded at that frame's end, so this
        // is the scene commands now act on.
        int scene = SceneManager.GetActiveScene().buildIndex;
        Console.WriteLine("scene " + scene);
        if (scene == 1)
        {
            Console.WriteLine("version " + menu.versionText.text);
            for (int i = 0; i < 3; i++)
                Console.WriteLine($"slot {i}: " + (menu.profilObjects[i].activeSelf ? menu.profilButtonInfos[i].playerNameText.text + ", " + menu.profilButtonInfos[i].lastLaunchDateText.text : "new"));
            Console.WriteLine($"name panel {(menu.writingPlayerNamePanel.activeSelf ? "shown" : "hidden")}, name \"{menu.playerNameInputField.text}\", create {(menu.validatePlayerNameButton.interactable ? "enabled" : "disabled")}");
        }
        else if (scene == 2)
        {
            Color c = hud.swordActionBackgroundImage.color;
            string colour = c == hud.swordActionColorOn ? "on" : c == hud.swordActionColorOff ? "off" : c == Color.gray ? "grey" : c.ToString();
            Console.WriteLine($"gold {hud.goldCountText.text}, keys {hud.keyCountText.text}");
            Console.WriteLine("sword indicator " + (hud.swordActionImageObject.activeSelf ? $"shown, colour {colour}, fill {hud.swordActionCountdownImage.fillAmount:0.00}" : "hidden"));
            Console.WriteLine($"pause {(hud.pauseDisplay.activeSelf ? "shown" : "hidden")}, time scale {Time.timeScale}");
            Console.WriteLine("bubble " + (dialog.bubble.activeSelf ? "shown: " + dialog.bubbleText.text : "hidden"));
            // Boxes that OnGUI drew in the last frame, with line breaks shown as '/'.
            foreach (var box in GUI.boxes)
                Console.WriteLine("overlay " + box.Replace("\n", "/"));
            // onDeath is checked first, so a dying player reads falling whatever canMove holds.
            string state = player.onDeath ? "falling" : player.canMove ? "standing" : "sliding";
            // The null-conditional keeps this working when no GameManager instance exists; frozen
            // shows only when stopGameAction is true.
            Console.WriteLine($"player {V(player.transform.position)} {state}" + (GameManager.instance?.stopGameAction == true ? ", frozen" : ""));
            Console.WriteLine("camera " + V(Camera.main.transform.position));
            foreach (var chest in Object.FindObjectsOfType<Chest>())
                Console.WriteLine($"{chest.name} {(chest.isOpen ? "open" : "closed")}");
            // Item prefabs were removed from the scene, so only instantiated copies, which get no
            // parent, match here.
            foreach (var item in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name.EndsWith(" item")))
                Console.WriteLine($"{item.name} at {V(item.position)}, turned {item.GetChild(0).localEulerAngles.y:0}, scale {item.GetChild(0).localScale.x:0.00}");
            foreach (var door in Object.FindObjectsOfType<Door>())
                Console.WriteLine($"door {(door.isOpen ? "open" : "shut")}, collider {(door.col.enabled ? "on" : "off")}");
            foreach (var enemy in Object.FindObjectsOfType<Enemy>())
                Console.WriteLine($"enemy life {enemy.life}, {(enemy.shapeObject.activeSelf ? "up" : "defeated")}");
            foreach (var rift in Object.FindObjectsOfType<GroundRift>())
                Console.WriteLine("rift " + rift.tag.ToLower());
            foreach (var flag in Object.FindObjectsOfType<Checkpoint>())
            {
                Color f = flag.meshRenderer.material.color;
                Console.WriteLine($"{flag.name} {(f == flag.activeColor ? "active" : f == Color.grey ? "grey" : "unlit")}, scale {flag.transform.localScale.x:0.00}");
            }
        }
        else if (scene == 3)
        {
            foreach (var go in effects)
                Console.WriteLine($"{go.name} {(go == null ? "destroyed" : go.activeSelf ? "active" : "inactive")}, at {V(go.transform.position)}, turned {V(go.transform.eulerAngles)}");
        }
    }
}
