/*
 * Plays the game end to end through Game.Run's typed commands (pressing buttons, clicking tiles,
 * waiting seconds), then checks the GameManager, the player's components and the room objects it
 * exposes. Engine, Game and Game.Manager are static and shared, so parallel runs are switched off
 * and each test begins with Game.Start or NewGame. Most tests lean on room 0's layout as the
 * assertions pin it: spawn at 2 2, a gift at 7 2 and one soldier at 13 4. Each wait is sized so
 * that a walk, a fade or a panel timeout has finished before the next check.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays through the example's scenes with its typed commands, as a user does.
public class GameTests {

    /// <summary>
    /// Play starts a fade before the room opens: the first test finds no manager right after the
    /// press but one after a second. Two seconds therefore leave the room built and the fader
    /// hidden.
    /// </summary>
    private static GameManager NewGame() {
        Game.Start();
        Game.Run("press Play");
        Game.Run("wait 2");
        return Game.Manager;
    }

    private static void WalkTo(int x, int y, float seconds = 12) {
        Game.Run("click " + x + " " + y);
        Game.Run("wait " + seconds);
    }

    /// <summary>
    /// Single throws unless exactly one child sits at exactly x y, so this needs objects placed on
    /// whole tiles, one per tile.
    /// </summary>
    private static T At<T>(Transform parent, int x, int y) where T : class {
        return parent.Cast<Transform>().Single(t => t.position.x == x && t.position.y == y).GetComponent<T>();
    }

    /// <summary>
    /// Throws unless the current room has exactly one door node.
    /// </summary>
    private static Vector2 Door(GameManager manager) {
        return manager.Map.Grid.Single(node => node.IsDoor).Position;
    }

    private static void WalkThroughDoor(GameManager manager) {
        var door = Door(manager);
        WalkTo((int)door.x, (int)door.y, 16);
    }

    private static Player Player(GameManager manager) {
        return manager.Player.GetComponent<Player>();
    }

    [Fact]
    public void TitlePlayFadesOutAndOpensTheRoomQuitQuits() {
        Game.Start();
        Game.Run("press Play");
        // The scene switch waits for the fade, so the manager is still null right after the press.
        Assert.Null(Game.Manager);
        Game.Run("wait 1");
        Assert.NotNull(Game.Manager);

        Game.Start();
        Game.Run("press Quit");
        // Quit on the title also waits for the fade before it stops the engine.
        Assert.True(Engine.Running);
        Game.Run("wait 1");
        Assert.False(Engine.Running);
    }

    [Fact]
    public void NewGameStandsThePlayerOnTheSpawnWithTheFirstKindAttack() {
        var manager = NewGame();

        Assert.Equal(0, manager.RoomNumber);
        Assert.Equal(3, manager.weaknesses.Count);
        Assert.NotEmpty(manager.meanAttacks);
        Assert.Equal(new Vector2(2, 2), manager.Map.PlayerSpawn);
        Assert.Equal(manager.Map.PlayerSpawn, (Vector2)manager.Player.position);
        // The starting inventory is only the first kind attack, and it is permanent, which the
        // battle label later shows as (∞).
        var attack = Assert.Single(manager.Player.GetComponent<PlayerInventory>().AttackItems);
        Assert.Same(manager.kindAttacks[0], attack.Item);
        Assert.True(attack.Permanent);
        Assert.Equal(100, Player(manager).Health);
        Assert.True(manager.Sounds.MenuMusic.isPlaying);
        Assert.False(manager.Fader.gameObject.activeSelf);
    }

    [Fact]
    public void EachRoomIsBuiltFromItsFile() {
        // Under German culture '.' is the group separator, so a value parsed with the current
        // culture would not come out 0.5. The culture is restored before anything else runs.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var manager = NewGame();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.All(manager.weaknesses, weakness => Assert.Equal(0.5f, weakness.ResistanceModifier));
        var roomLoader = manager.GetComponent<RoomLoader>();
        var surnames = Tools.LoadStringList("surnames");
        for (int room = 0; room <= manager.FinalRoomNumber; room++) {
            // Rooms are loaded directly, one after another, into the same map. The Step lets
            // Engine drop objects that Destroy was called on; until then they are still children
            // and would be counted.
            roomLoader.LoadRoom(room, manager.Map, manager.weaknesses, manager.kindAttacks, manager.meanAttacks);
            Engine.Step();
            // The D2 format pads the number, so room 3 reads Rooms/Room_03. Trailing blank lines
            // are dropped and '\r' is stripped, so CRLF files compare the same.
            var rows = ((TextAsset)Resources.Load(string.Format("Rooms/Room_{0:D2}", room))).text.TrimEnd().Split('\n').Select(r => r.TrimEnd('\r')).ToArray();
            var cells = string.Concat(rows);
            var map = manager.Map;

            // Width is the longest row, and the loop below indexes every row up to it, so any
            // shorter row throws.
            Assert.Equal(rows.Max(r => r.Length), map.Width);
            Assert.Equal(rows.Length, map.Height);
            for (int y = 0; y < map.Height; y++) {
                for (int x = 0; x < map.Width; x++) {
                    // The file's top row is the highest y: with 5 rows, y = 0 reads rows[4].
                    var c = rows[map.Height - 1 - y][x];
                    // '+', '=', '|' and 'x' are the only blocking characters. 'd' and 'v' are
                    // doors, and the item on a 'v' is turned 90 degrees.
                    Assert.Equal("+=|x".IndexOf(c) < 0, map.GetPassable(x, y));
                    Assert.Equal(c == 'd' || c == 'v', map.GetNode(x, y).IsDoor);
                    if (c == 'p')
                        Assert.Equal(new Vector2(x, y), map.PlayerSpawn);
                    if (c == 'v')
                        Assert.Equal(90f, At<Item>(manager.Items, x, y).transform.rotation.eulerAngles.z);
                }
            }
            // Every 'g', 'h', 'd' or 'v' cell becomes one child of Items, doors included.
            Assert.Equal(cells.Count(c => "ghdv".IndexOf(c) >= 0), manager.Items.childCount);
            // '1', '2', '3' and 'm' are the only cells drawn under the loader's parent with
            // sorting order 1.
            Assert.Equal(cells.Count(c => "123m".IndexOf(c) >= 0), roomLoader.Parent.Cast<Transform>().Count(t => t.GetComponent<SpriteRenderer>().sortingOrder == 1));
            var enemies = manager.Enemies.Cast<Transform>().Select(t => t.GetComponent<Enemy>()).ToList();
            Assert.Equal(cells.Count(c => c == 'e' || c == 'b'), enemies.Count);
            // Only the final room holds the named boss; every other enemy is a Private with a
            // surname from the list.
            Assert.Equal(room == manager.FinalRoomNumber, enemies.Any(e => e.IsBoss && e.FullName == "Volga Matushka"));
            foreach (var enemy in enemies) {
                Assert.True(enemy.IsBoss || surnames.Contains(enemy.Name) && enemy.FullName == "Private " + enemy.Name);
                Assert.Contains(enemy.Weakness, manager.weaknesses);
                // Base resistance rises by 1/30 a room: room 1 gives 0.25, room 4 gives 0.35 and
                // room 0 about 0.217. The weakness type gets that times ResistanceModifier, so
                // 0.125 in room 1. The comparisons are exact, so the game must compute the same
                // floats.
                var resistance = 0.25f + (room - 1) / 30f;
                Assert.Equal(enemy.Weakness.AttackType == AttackType.Compliment ? resistance * enemy.Weakness.ResistanceModifier : resistance, enemy.ComplimentResistance);
                Assert.Equal(enemy.Weakness.AttackType == AttackType.Gift ? resistance * enemy.Weakness.ResistanceModifier : resistance, enemy.GiftResistance);
                Assert.Equal(enemy.Weakness.AttackType == AttackType.Other ? resistance * enemy.Weakness.ResistanceModifier : resistance, enemy.OtherResistance);
                // Room 0 soldiers have 15 health; later rooms give 30 to 99, and bosses 100 to
                // 169.
                if (room == 0)
                    Assert.Equal(15, enemy.MaxHealth);
                else
                    Assert.InRange(enemy.MaxHealth, enemy.IsBoss ? 100 : 30, enemy.IsBoss ? 169 : 99);
                Assert.Equal(enemy.MaxHealth, enemy.Health);
            }
        }
    }

    [Fact]
    public void ClickMovesTheCameraFollowsAClickedWallStopsBesideItAShownPanelTakesTheClick() {
        var manager = NewGame();
        var camera = manager.Player.GetComponent<PlayerMove>().Camera;

        // The player ends on a passable tile within 1.5 of the click, not necessarily on it, and
        // the camera sits at the player's x y.
        WalkTo(8, 0);
        Vector2 position = manager.Player.position;
        Assert.True(manager.Map.GetPassable(position));
        Assert.True(Vector2.Distance(position, new Vector2(8, 0)) < 1.5f);
        Assert.Equal(position, (Vector2)camera.transform.position);

        // Reaching the gift at 7 2 shows the pickup panel. The click at 4 5 made while it shows is
        // swallowed, so the player stays by the gift.
        WalkTo(7, 2, 2);
        Assert.True(manager.PickupPanel.activeSelf);
        WalkTo(4, 5, 1.5f);
        Assert.True(Vector2.Distance(manager.Player.position, new Vector2(7, 2)) < 0.5f);

        // After three seconds the panel has hidden, and the same click now walks all the way to 4
        // 5.
        Game.Run("wait 3");
        WalkTo(4, 5);
        Assert.Equal(new Vector2(4, 5), (Vector2)manager.Player.position);
    }

    [Fact]
    public void GiftsAddTheirAttackAndHealthGiftsRaiseHealthUpTo100() {
        var manager = NewGame();
        var gift = At<Item>(manager.Items, 7, 2).Attack;

        // Four seconds reach the gift from the spawn. A found gift has one use and is not
        // permanent, and its panel hides within three seconds.
        WalkTo(7, 2, 4);
        Assert.Equal("Found " + gift.Title, manager.PickupText.text);
        Assert.True(manager.PickupPanel.activeSelf);
        var found = manager.Player.GetComponent<PlayerInventory>().AttackItems.Single(i => i.Item == gift);
        Assert.Equal(1, found.Quantity);
        Assert.False(found.Permanent);
        Game.Run("wait 3");
        Assert.False(manager.PickupPanel.activeSelf);

        WalkThroughDoor(manager);
        var increase = At<Item>(manager.Items, 3, 1).HealthIncrease;
        // Health is lowered first so the raise shows. It is capped at 100: an increase of 60 from
        // 50 gives 100.
        Player(manager).Health = 50;
        WalkTo(3, 1, 4);
        Assert.Equal("Confidence boost!", manager.PickupText.text);
        Assert.Equal(Math.Min(100, 50 + increase), Player(manager).Health);
    }

    [Fact]
    public void AttackTurnDamagesTheEnemyAfterResistanceAndThePlayerByTheInsult() {
        var manager = NewGame();
        var battlePanel = manager.BattlePanel.GetComponent<BattlePanel>();
        var inventory = manager.Player.GetComponent<PlayerInventory>();
        var gift = At<Item>(manager.Items, 7, 2).Attack;
        var enemy = At<Enemy>(manager.Enemies, 13, 4);
        WalkTo(7, 2, 4);
        WalkTo(13, 4);
        Assert.True(manager.BattlePanel.activeSelf);
        // "(∞)" marks the permanent attack and "(1)" the gift's quantity. Two Previous presses
        // from the gift end on the gift again, so with two attacks the list wraps from the first
        // to the last.
        Assert.Equal(manager.kindAttacks[0].Title + " (∞)", battlePanel.AttackLabel.text);
        Game.Run("press Next");
        Assert.Equal(gift.Title + " (1)", battlePanel.AttackLabel.text);
        Game.Run("press Previous");
        Game.Run("press Previous");
        Assert.Equal(gift.Title + " (1)", battlePanel.AttackLabel.text);

        // Health is raised to 99 so the gift cannot end the battle. Damage is truncated to an int:
        // a Damage of 20 against 0.25 resistance leaves 99 - 15 = 84.
        enemy.Health = enemy.MaxHealth = 99;
        Game.Run("press Attack");
        Game.Run("wait 5");
        var resistance = gift.AttackType == AttackType.Gift ? enemy.GiftResistance : gift.AttackType == AttackType.Other ? enemy.OtherResistance : enemy.ComplimentResistance;
        Assert.Equal(99 - (int)(gift.Damage * (1 - resistance)), enemy.Health);
        // The single-use gift is gone. The status text must name exactly one insult, and its
        // damage is taken from the player's 100.
        Assert.Single(inventory.AttackItems);
        var insult = Assert.Single(manager.meanAttacks, a => battlePanel.BattleStatusText.text.Contains(a.Text));
        Assert.Equal(100 - insult.Damage, Player(manager).Health);
        Assert.True(battlePanel.AttackPanel.activeSelf);

        // With 1 health the next attack wins. The first click after the battle only closes the
        // panel, so a second walk is needed to reach 2 2.
        enemy.Health = 1;
        Game.Run("press Attack");
        Game.Run("wait 2");
        Assert.Contains("Click to move on", battlePanel.BattleStatusText.text);
        WalkTo(2, 2, 1);
        Assert.False(manager.BattlePanel.activeSelf);
        Assert.Equal(0, manager.Enemies.childCount);
        WalkTo(2, 2);
        Assert.Equal(new Vector2(2, 2), (Vector2)manager.Player.position);
    }

    [Fact]
    public void DoorsLeadThroughTheRoomsToTheWinPanel() {
        var manager = NewGame();
        // Entering room 1 restores health to 100, while entering room 2 keeps the 50 set just
        // before it.
        Player(manager).Health = 50;

        WalkThroughDoor(manager);
        Assert.Equal(1, manager.RoomNumber);
        Assert.True(manager.Sounds.MainMusic.isPlaying);
        Assert.Equal(100, Player(manager).Health);
        Assert.Equal(manager.Map.PlayerSpawn, (Vector2)manager.Player.position);
        Assert.False(manager.Fader.gameObject.activeSelf);

        Player(manager).Health = 50;
        WalkThroughDoor(manager);
        Assert.Equal(2, manager.RoomNumber);
        Assert.True(manager.Sounds.BossMusic.isPlaying);
        Assert.False(manager.Sounds.MainMusic.isPlaying);
        Assert.Equal(50, Player(manager).Health);

        WalkThroughDoor(manager);
        // The door of room 2 leads to the win panel and switches back to menu music.
        Assert.True(manager.WinPanel.activeSelf);
        Assert.True(manager.Sounds.MenuMusic.isPlaying);
    }

    // Walks to the soldier of room 0, made tough, with the player worn down, and loses.
    private static void LoseBattle(GameManager manager) {
        var enemy = At<Enemy>(manager.Enemies, 13, 4);
        WalkTo(13, 4);
        // The click after the battle is what brings up the lose panel.
        enemy.Health = enemy.MaxHealth = 99;
        Player(manager).Health = 1;
        Game.Run("press Attack");
        Game.Run("wait 5");
        WalkTo(2, 2, 1);
        Assert.True(manager.LosePanel.activeSelf);
    }

    [Fact]
    public void ReplayAfterALostBattleRestartsRoomZeroFreshQuitQuits() {
        var manager = NewGame();
        // The gift is picked up first so the replay checks can show it is back.
        WalkTo(7, 2, 4);
        LoseBattle(manager);

        Game.Run("press Replay");
        Game.Run("wait 3");
        Assert.False(manager.LosePanel.activeSelf);
        Assert.Equal(0, manager.RoomNumber);
        Assert.Equal(manager.Map.PlayerSpawn, (Vector2)manager.Player.position);
        Assert.Equal(100, Player(manager).Health);
        Assert.Same(manager.kindAttacks[0], Assert.Single(manager.Player.GetComponent<PlayerInventory>().AttackItems).Item);
        // Replay rebuilds room 0 from scratch: the taken gift returns, giving two items again, and
        // the soldier is back at 15 health.
        Assert.Equal(2, manager.Items.childCount);
        Assert.Equal(15, At<Enemy>(manager.Enemies, 13, 4).Health);

        LoseBattle(manager);
        // Unlike Quit on the title, this Quit stops the engine with no wait.
        Game.Run("press Quit");
        Assert.False(Engine.Running);
    }
}
