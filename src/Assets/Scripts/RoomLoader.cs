/*
 * Builds a room from the text resource Rooms/Room_NN, one character per cell. It creates sprite
 * objects under Parent, Enemies and Items and records passability and doors on a Map. LoadRoom is
 * the entry point: it stores the room number and the weakness and attack lists that CreateEnemy
 * and CreateItem read, and removes the previous room's objects. It then sizes the map to the
 * longest line by the line count and reads the lines from last to first, so the bottom text line
 * becomes y = 0. Enemies get a random surname, health and weakness, with resistances that grow
 * with the room number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class RoomLoader : MonoBehaviour {

    public Transform Parent;
    public Transform Items;
    public Transform Enemies;
    
    public Sprite FloorSprite;
    public Sprite WallSprite;
    public Sprite PlayerSprite;
    public Sprite DoorSprite;
    public Sprite EnemySprite;
    public Sprite BossSprite;
    public Sprite GiftSprite;
    public Sprite MissileSprite;

    public Sprite Help1;
    public Sprite Help2;
    public Sprite Help3;

    /// <summary>
    /// Set by LoadRoom; room 0 fixes enemy health at 15, and higher rooms raise enemy resistance.
    /// </summary>
    private int roomNumber;
    private List<Weakness> weaknesses;
    private List<AttackItem> kindAttacks;
    private List<AttackItem> meanAttacks;
    /// <summary>
    /// Names are drawn without replacement and refilled from the resource once the pool is empty.
    /// </summary>
    private List<string> surnames = new List<string>();

    private Transform CreateTile(int x, int y, Sprite sprite, Map map, bool passable) {
        
        var gameObject = new GameObject(sprite.name);
        gameObject.transform.SetParent(Parent);
        gameObject.transform.position = new Vector3(x, y, 0);
        var spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        // Order 0 keeps floor and walls under enemies, items and overlays, which all use order 1.
        spriteRenderer.sortingOrder = 0;

        map.SetPassable(x, y, passable);

        return gameObject.transform;
    }

    private Transform CreateEnemy(int x, int y, Sprite sprite, Map map, bool passable, bool isBoss) {

        var gameObject = new GameObject(sprite.name);
        gameObject.transform.SetParent(Enemies);
        gameObject.transform.position = new Vector3(x, y, 0);
        var spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = 1;

        var enemy = gameObject.AddComponent<Enemy>();
        // Every enemy gets a surname first; the boss branch then overwrites it.
        enemy.Name = GetRandomSurname();

        var maxHealth = 30;

        if (isBoss) {
            enemy.Rank = "Volga";
            enemy.Name = "Matushka";
            enemy.Pronoun = "her";
            enemy.IsBoss = true;
            maxHealth = 100;
        } else {
            enemy.Rank = "Private";
            enemy.Pronoun = "his";
        }
        var weakness = weaknesses[Random.Range(0, weaknesses.Count)];
        enemy.Weakness = weakness;
        // The int overload excludes the upper bound, so ordinary enemies get 30 to 99 health and
        // the boss 100 to 169.
        enemy.MaxHealth = Random.Range(maxHealth, maxHealth + 70);

        if (roomNumber == 0) { 
            enemy.MaxHealth = 15;
        }

        enemy.Health = enemy.MaxHealth;

        // Float division keeps the fraction: room 1 gives 0.25, room 4 gives 0.25 + 3/30 = 0.35,
        // and room 0 gives about 0.217.
        var baseResistance = 0.25f + ((roomNumber - 1) / 30f);

        enemy.ComplimentResistance = baseResistance;
        enemy.GiftResistance = baseResistance;
        enemy.OtherResistance = baseResistance;

        // Only the resistance matching the weakness is multiplied; an Insult weakness matches no
        // case and changes nothing.
        switch (weakness.AttackType) {
            case AttackType.Compliment:
                enemy.ComplimentResistance *= weakness.ResistanceModifier;
                break;
            case AttackType.Gift:
                enemy.GiftResistance *= weakness.ResistanceModifier;
                break;
            case AttackType.Other:
                enemy.OtherResistance *= weakness.ResistanceModifier;
                break;
        }

        return gameObject.transform;
    }

    private Transform CreateItem(int x, int y, Sprite sprite, Map map, bool passable, bool isHealth) {

        var gameObject = new GameObject(sprite.name);
        gameObject.transform.SetParent(Items);
        gameObject.transform.position = new Vector3(x, y, 0);
        var spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = 1;

        var item = gameObject.AddComponent<Item>();
        // Starts at 1, so the first kind attack is never placed as a pickup; the list needs at
        // least two entries.
        item.Attack = kindAttacks[Random.Range(1, kindAttacks.Count)];

        if (isHealth) {
            // Health pickups restore 25 to 74 points, since the upper bound is excluded.
            item.HealthIncrease = Random.Range(25, 75);
        }
            
        return gameObject.transform;
    }

    private string GetRandomSurname() {

        // Refilling only when empty means names repeat only after the whole list has been used.
        if (surnames.Count == 0) { 
            surnames = Tools.LoadStringList("surnames");
        }

        if (surnames.Count > 0) {

            int index = Random.Range(0, surnames.Count);
            var surname = surnames[index];
            surnames.RemoveAt(index);

            return surname;
        }

        // Fallback used when the surnames resource has no lines.
        return "Davidovich";
    }

    public void LoadRoom(int roomNumber, Map map, List<Weakness> weaknesses, List<AttackItem> kindAttacks, List<AttackItem> meanAttacks) {

        this.roomNumber = roomNumber;
        this.weaknesses = weaknesses;
        this.kindAttacks = kindAttacks;
        this.meanAttacks = meanAttacks;

        // Object.Destroy is deferred to the end of the frame, so the old objects still exist while
        // the new ones are built.
        Tools.DestroyChildren(Parent);
        Tools.DestroyChildren(Enemies);
        Tools.DestroyChildren(Items);

        // D2 pads to two digits, so room 3 loads "Room_03".
        var assetName = string.Format("Room_{0:D2}", roomNumber);

        var text = Resources.Load("Rooms/" + assetName) as TextAsset;
        int x = 0;
        int y = 0;
        int maxWidth = 0;
        int height = 0;
        var spawnPosition = Vector2.zero;
        var lines = new List<string>();

        using (StringReader reader = new StringReader(text.text)) {

            string line;

            while ((line = reader.ReadLine()) != null) {
                lines.Add(line);
                // The map width is the longest line; cells past the end of a shorter line keep the
                // default IsPassable of false.
                maxWidth = Mathf.Max(maxWidth, line.Length);
            }
        }

        height = lines.Count;

        map.SetDimensions(maxWidth, height);

        // Reading from the last line upward makes y grow upward, matching Unity world coordinates.
        for (int i = lines.Count - 1; i >= 0; i--) {

            var line = lines[i];
            x = 0;
            foreach (var c in line) {

                Sprite sprite = null;
                Sprite other = null;
                Sprite item = null;
                Sprite extra = null;
                bool passable = false;
                bool isDoor = false;
                bool isBoss = false;
                bool isHealth = false;
                bool isVertical = false;

                switch (c) {
                    case '+':
                    case '=':
                    case '|':
                        sprite = WallSprite;
                        break;
                    case 'x':
                        // Marks the cell impassable without creating any sprite.
                        map.SetPassable(x, y, false);
                        break;
                    case '1':
                        sprite = FloorSprite;
                        extra = Help1;
                        passable = true;
                        break;
                    case '2':
                        sprite = FloorSprite;
                        extra = Help2;
                        passable = true;
                        break;
                    case '3':
                        sprite = FloorSprite;
                        extra = Help3;
                        passable = true;
                        break;
                    case 'm':
                        sprite = FloorSprite;
                        extra = MissileSprite;
                        passable = true;
                        break;
                    case ' ':
                        sprite = FloorSprite;
                        passable = true;
                        break;
                    case 'p':
                        sprite = FloorSprite;
                        spawnPosition = new Vector2(x, y);
                        passable = true;
                        break;
                    case 'b':
                        sprite = FloorSprite;
                        other = BossSprite;
                        isBoss = true;
                        passable = true;
                        break;
                    case 'e':
                        sprite = FloorSprite;
                        other = EnemySprite;
                        passable = true;
                        break;
                    case 'd':
                    case 'v':
                        sprite = FloorSprite;
                        item = DoorSprite;
                        isDoor = true;
                        isVertical = c == 'v';
                        passable = true;
                        break;
                    case 'g':
                        sprite = FloorSprite;
                        item = GiftSprite;
                        passable = true;
                        break;
                    case 'h': 
                        sprite = FloorSprite;
                        item = GiftSprite;
                        isHealth = true;
                        passable = true;
                        break;
                    default:
                        // Unknown characters create nothing, so their cells stay impassable.
                        sprite = null;
                        break;
                }

                if (sprite != null) {
                    CreateTile(x, y, sprite, map, passable);
                }

                if (other != null) {
                    CreateEnemy(x, y, other, map, passable, isBoss);
                }

                if (item != null) {
                    // Doors are also built through CreateItem, so they too get an Item component
                    // with a random kind attack.
                    var transform = CreateItem(x, y, item, map, passable, isHealth);
                    if (isDoor) {
                        // MapNode is a class, so this sets the flag on the node stored in the map.
                        var node = map.GetNode(x, y);
                        node.IsDoor = true;

                        if (isVertical) {
                            // 'v' doors are turned 90 degrees about z to sit in vertical walls.
                            transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                        }
                    }
                }

                if (extra != null) {
                    var gameObject = new GameObject(extra.name);
                    gameObject.transform.SetParent(Parent);
                    gameObject.transform.position = new Vector3(x, y, 0);
                    var spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
                    spriteRenderer.sprite = extra;
                    spriteRenderer.sortingOrder = 1;

                    // Overlay cells are forced passable regardless of the tile beneath them.
                    map.SetPassable(x, y, true);
                }
                
                x++;
            }

            y++;
        }

        // A spawn at cell (0, 0) equals Vector2.zero, so it also triggers this warning.
        if (spawnPosition == Vector2.zero) {
            Debug.LogWarning("No spawn position in room def");
        }

        map.PlayerSpawn = spawnPosition;
    }
}
