// The start: does the part of the Unity editor and player. It builds the scenes Menu and Room_001 in code, wires every
// field that the scripts read as the inspector would, runs the frames and takes the player's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Game {

    /// <summary>
    /// Keys are sprite names, which Room sets from RoomLoader's Sprite fields with the word Sprite
    /// removed, so a field named WallSprite prints as #; a sprite name missing here makes Screen
    /// throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, char> Glyphs = new Dictionary<string, char> {
        { "Floor", '.' }, { "Wall", '#' }, { "Door", 'D' }, { "Enemy", 'e' }, { "Boss", 'B' },
        { "Gift", 'g' }, { "Missile", 'm' }, { "Help1", '1' }, { "Help2", '2' }, { "Help3", '3' }
    };
    /// <summary>
    /// Maps each button object to the action that press runs; Menu and Room clear it, so it holds
    /// only the current scene's buttons.
    /// </summary>
    private static readonly Dictionary<GameObject, Action> buttons = new Dictionary<GameObject, Action>();
    /// <summary>
    /// Top-level UI objects, in creation order, that Screen prints while they are shown; child
    /// panels are printed through their parent instead.
    /// </summary>
    private static readonly List<GameObject> panels = new List<GameObject>();
    private static Camera camera;

    /// <summary>
    /// Room sets this and Menu resets it to null, which is how Screen knows whether there is a room
    /// map to draw.
    /// </summary>
    public static GameManager Manager;

    public static void Main() {
        Start();
        Console.WriteLine(Screen());
        string line;
        // The loop ends at the end of input, or once a Quit action clears Engine.Running, after
        // that command's screen has been printed.
        while (Engine.Running && (line = Console.ReadLine()) != null) {
            Console.WriteLine(Run(line));
        }
    }

    public static void Start() {
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("Room_001", Room);
        Engine.LoadScene("Menu");
        Engine.Step();
    }

    public static string Run(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var culture = CultureInfo.InvariantCulture;
        float x = 0, y = 0, seconds = 0;
        // Click takes tile coordinates in world units and converts them to pixels, so the engine
        // receives a screen position. With the camera centred at x 0, y 0 and orthographicSize 5
        // over 768 pixels, click 1 2 becomes pixel (588.8, 537.6).
        if (words.Length == 3 && words[0] == "click" && float.TryParse(words[1], NumberStyles.Float, culture, out x) && float.TryParse(words[2], NumberStyles.Float, culture, out y)) {
            Engine.Click(camera.WorldToScreenPoint(new Vector3(x, y, 0)));
            Engine.Step();
        } else if (words.Length == 2 && words[0] == "press") {
            // activeInHierarchy leaves out buttons under hidden panels, which is how the Replay
            // and Quit buttons that share their names on the win and lose panels are told apart.
            var button = buttons.Keys.FirstOrDefault(b => b.name == words[1] && b.activeInHierarchy);
            if (button == null)
                return "No button " + words[1] + " is shown.";
            // The action is called directly, with no raycast, so an overlapping fader or panel
            // cannot block it.
            buttons[button]();
            Engine.Step();
        } else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, culture, out seconds)) {
            // Runs seconds divided by the frame time, rounded: at 1/60 s a frame, wait 1 is 60
            // frames and wait 0.01 rounds 0.6 up to 1. It stops early once the game quits.
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && Engine.Running; i++)
                Engine.Step();
        } else {
            return "Commands: click X Y (a tile), press NAME (a shown button), wait SECONDS";
        }
        return Screen();
    }

    private static void Menu() {
        Manager = null;
        buttons.Clear();
        panels.Clear();
        camera = new GameObject("Main Camera").AddComponent<Camera>();
        var screenManager = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        screenManager.MenuMusic = screenManager.gameObject.AddComponent<AudioSource>();
        // The title fills the whole 1024 by 768 screen, centred at (512, 384).
        var title = Panel("Title", null, 512, 384, 1024, 768);
        Button("Play", title, screenManager.Play);
        Button("Quit", title, screenManager.Quit);
        screenManager.Fader = Fader();
    }

    private static void Room() {
        buttons.Clear();
        panels.Clear();
        camera = new GameObject("Main Camera").AddComponent<Camera>();
        // The camera's z is never used by the stub's screen conversion, which reads only x and y.
        camera.transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem").AddComponent<EventSystem>();

        var game = new GameObject("GameManager");
        // RoomLoader and PlayerInput sit on the same object as the manager, and Screen relies on
        // this when it fetches RoomLoader through Manager.
        Manager = game.AddComponent<GameManager>();
        var roomLoader = game.AddComponent<RoomLoader>();
        game.AddComponent<PlayerInput>().Camera = camera;
        Manager.Map = new GameObject("Map").AddComponent<Map>();
        roomLoader.Parent = new GameObject("Room").transform;
        // RoomLoader and the manager share these parent Transforms; Screen walks them, together
        // with Room, to draw the map.
        roomLoader.Items = Manager.Items = new GameObject("Items").transform;
        roomLoader.Enemies = Manager.Enemies = new GameObject("Enemies").transform;
        // Each Sprite field gets a new sprite named after the field without the word Sprite, and
        // that is the name Screen looks up in Glyphs.
        foreach (var field in typeof(RoomLoader).GetFields().Where(f => f.FieldType == typeof(Sprite)))
            field.SetValue(roomLoader, new Sprite { name = field.Name.Replace("Sprite", "") });

        var player = new GameObject("Player");
        var playerSprite = player.AddComponent<SpriteRenderer>();
        // The sprite named Player has no glyph. This does no harm, because the player is under
        // none of the parents Screen walks and is drawn as @ instead.
        playerSprite.sprite = roomLoader.PlayerSprite;
        playerSprite.sortingOrder = 2;
        player.AddComponent<Player>();
        var playerMove = player.AddComponent<PlayerMove>();
        playerMove.Player = player.transform;
        playerMove.Camera = camera;
        var playerInventory = player.AddComponent<PlayerInventory>();
        Manager.Player = player.transform;

        var sounds = new GameObject("Sounds").AddComponent<Sounds>();
        // Each AudioSource field gets its own child object named after the field, so the stub's
        // Play logs that field name, and it shows among the screen's > lines.
        foreach (var field in typeof(Sounds).GetFields().Where(f => f.FieldType == typeof(AudioSource))) {
            var source = new GameObject(field.Name).AddComponent<AudioSource>();
            source.transform.SetParent(sounds.transform);
            field.SetValue(sounds, source);
        }
        Manager.Sounds = sounds;
        // The manager's music fields point at the same sources as Sounds, so playing either one
        // logs the same name.
        Manager.MenuMusic = sounds.MenuMusic;
        Manager.MainMusic = sounds.MainMusic;
        Manager.BossMusic = sounds.BossMusic;

        // Panel coordinates are centre and size in pixels with y going up, so this strip covers
        // the bottom 300 pixels.
        Manager.BattlePanel = Panel("BattlePanel", null, 512, 150, 1024, 300);
        var battlePanel = Manager.BattlePanel.AddComponent<BattlePanel>();
        battlePanel.EnemyBlurbText = Label("EnemyBlurb", Manager.BattlePanel, "");
        battlePanel.BattleStatusText = Label("BattleStatus", Manager.BattlePanel, "");
        // The health bars are childless panels; Screen prints each as a row of # scaled to its
        // width, so changing sizeDelta.x changes the printed bar.
        battlePanel.PlayerHealth = Panel("You", Manager.BattlePanel, 180, 280, 162, 16).transform as RectTransform;
        battlePanel.EnemyHealth = Panel("Enemy", Manager.BattlePanel, 840, 280, 162, 16).transform as RectTransform;
        battlePanel.AttackPanel = Panel("AttackPanel", Manager.BattlePanel, 512, 40, 600, 60);
        battlePanel.AttackLabel = Label("AttackLabel", battlePanel.AttackPanel, "");
        Button("Previous", battlePanel.AttackPanel, battlePanel.PreviousButtonClick);
        Button("Next", battlePanel.AttackPanel, battlePanel.NextButtonClick);
        Button("Attack", battlePanel.AttackPanel, battlePanel.AttackButtonClick);
        battlePanel.PlayerInventory = playerInventory;
        battlePanel.Sounds = sounds;

        Manager.PickupPanel = Panel("PickupPanel", null, 512, 688, 1024, 160);
        Manager.PickupText = Label("PickupText", Manager.PickupPanel, "");
        Manager.WinPanel = Panel("WinPanel", null, 512, 384, 600, 300);
        Label("WinText", Manager.WinPanel, "The missile is disarmed and the world is saved. You win!");
        Manager.LosePanel = Panel("LosePanel", null, 512, 384, 600, 300);
        Label("LoseText", Manager.LosePanel, "The soldiers have worn you down. You lose.");
        foreach (var panel in new[] { Manager.WinPanel, Manager.LosePanel }) {
            Button("Replay", panel, Manager.Replay);
            Button("Quit", panel, Manager.Quit);
        }
        Manager.Fader = Fader();
    }

    // The fader covers the screen (and takes its clicks) but is not printed.
    private static Image Fader() {
        var fader = Panel("Fader", null, 512, 384, 1024, 768);
        panels.Remove(fader);
        return fader.AddComponent<Image>();
    }

    // A UI object: a RectTransform (centre and size in screen pixels) on layer UI.
    private static GameObject Panel(string name, GameObject parent, float x, float y, float width, float height) {
        var panel = new GameObject(name, typeof(RectTransform));
        panel.layer = LayerMask.NameToLayer("UI");
        var rect = (RectTransform)panel.transform;
        rect.position = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(width, height);
        if (parent != null)
            rect.SetParent(parent.transform);
        else
            panels.Add(panel);
        return panel;
    }

    private static Text Label(string name, GameObject parent, string text) {
        var label = new GameObject(name).AddComponent<Text>();
        label.transform.SetParent(parent.transform);
        label.text = text;
        return label;
    }

    private static void Button(string name, GameObject parent, Action onClick) {
        // Buttons are zero-size panels at pixel (0, 0), so a click raycast can hit one only at
        // that exact point; they are reached through press instead.
        buttons[Panel(name, parent, 0, 0, 0, 0)] = onClick;
    }

    // The screen as text: the room (the sprite drawn on top of each tile, the player @), the shown panels, what was logged.
    public static string Screen() {
        var screen = new StringBuilder();
        // The map is drawn only in a room whose Grid has been set.
        if (Manager != null && Manager.Map.Grid != null) {
            var map = Manager.Map;
            // Both arrays are indexed [y, x] by rounded world position, one tile per unit. A zero
            // char means nothing was drawn there, and it prints as a space.
            var tiles = new char[map.Height, map.Width];
            var orders = new int[map.Height, map.Width];
            var roomLoader = Manager.GetComponent<RoomLoader>();
            foreach (var parent in new[] { roomLoader.Parent, Manager.Items, Manager.Enemies }) {
                foreach (Transform child in parent) {
                    var sprite = child.GetComponent<SpriteRenderer>();
                    int x = Mathf.RoundToInt(child.position.x), y = Mathf.RoundToInt(child.position.y);
                    // The highest sortingOrder wins. With >= a tie goes to the later object, and
                    // the parents run Room, Items, Enemies, so at equal order an enemy beats an
                    // item and an item beats a room tile. Orders start at 0, so a sprite of order
                    // 0 still fills an empty tile.
                    if (sprite.sortingOrder >= orders[y, x]) {
                        tiles[y, x] = Glyphs[sprite.sprite.name];
                        orders[y, x] = sprite.sortingOrder;
                    }
                }
            }
            // Drawn last, so @ covers whatever lies on the player's tile.
            tiles[Mathf.RoundToInt(Manager.Player.position.y), Mathf.RoundToInt(Manager.Player.position.x)] = '@';
            // Rows print from the highest y down, so up in the world is up on the screen.
            for (int y = map.Height - 1; y >= 0; y--) {
                for (int x = 0; x < map.Width; x++)
                    screen.Append(tiles[y, x] == 0 ? ' ' : tiles[y, x]);
                screen.AppendLine();
            }
        }
        foreach (var panel in panels.Where(p => p.activeInHierarchy))
            Describe(panel.transform, screen);
        foreach (var line in Engine.Log)
            screen.AppendLine("> " + line);
        // Clearing after printing shows each log line only once, on the next screen.
        Engine.Log.Clear();
        return screen.ToString();
    }

    private static void Describe(Transform node, StringBuilder screen) {
        // A hidden node hides its whole subtree; the top-level panels were already filtered by
        // activeInHierarchy.
        if (!node.gameObject.activeSelf)
            return;
        var label = node.GetComponent<Text>();
        var rect = node as RectTransform;
        if (label != null)
            screen.AppendLine(Regex.Replace(label.text, "<[^>]*>", "").Trim());
        else if (buttons.ContainsKey(node.gameObject))
            screen.AppendLine("[" + node.gameObject.name + "]");
        else if (node.childCount == 0)
            screen.AppendLine(node.gameObject.name + " " + new string('#', (int)(rect.sizeDelta.x / 8.1f)));
        else
            screen.AppendLine("== " + node.gameObject.name + " ==");
        foreach (Transform child in node)
            Describe(child, screen);
    }
}
