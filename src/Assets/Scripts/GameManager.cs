/*
 * Drives the game loop: it loads attack and text tables from Resources, loads rooms, turns mouse
 * clicks into A* paths for the player, and checks each movement step for doors, pickups and
 * enemies. A single GameState value selects what Update does each frame; fades, the delay after a
 * room change, battle polling and the pickup message timer all run there. Transitions are staged
 * through states such as FadeOutToNextRoom and DelayToExplore, so a room change happens only once
 * the screen has faded to black. Start must run first because it wires the event handlers and
 * caches the components the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public const float PlayerLayer = 3f;

    private PathFinding pathFinding;
    private RoomLoader roomLoader;
    private PlayerInput playerInput;
    private PlayerMove playerMove;
    private PlayerInventory playerInventory;
    private BattlePanel battlePanel;
    /// <summary>
    /// Reusable buffers handed to the path finder on every click, so each search refills them
    /// instead of allocating new lists.
    /// </summary>
    private List<Vector2> path = new List<Vector2>(512);
    private List<PathNode> used = new List<PathNode>(1024);
    /// <summary>
    /// Seconds the pickup message has been visible; it starts at 0, so the first frames also count,
    /// and -1 stops the countdown.
    /// </summary>
    private float pickupTextTime;
    /// <summary>
    /// -1 means no fade is running; the first Update frame in a fade state calls StartFade, and the
    /// value then climbs from 0 to 1.
    /// </summary>
    private float fadeTime = -1;
    /// <summary>
    /// Same -1 sentinel scheme as fadeTime, for the pause after entering a new room.
    /// </summary>
    private float delayTime = -1;
    private float fadeAlpha;
    /// <summary>
    /// +1 darkens the overlay, -1 clears it.
    /// </summary>
    private float fadeDirection;
    private GameState State;

    public Map Map;
    public List<AttackItem> kindAttacks = new List<AttackItem>();
    public List<AttackItem> meanAttacks = new List<AttackItem>();
    public List<Weakness> weaknesses = new List<Weakness>();
    public Transform Player;
    public Transform Enemies;
    public Transform Items;
    public GameObject BattlePanel, WinPanel, LosePanel, PickupPanel;
    public Sounds Sounds;
    public Text PickupText;
    public Image Fader;
    public int RoomNumber = 0;
    public int FinalRoomNumber = 2;
    public AudioSource MenuMusic, MainMusic, BossMusic;
    public float EnemyBattleDistance = 1.0f;
    public float ItemPickupDistance = 0.5f;

    void Start()
    {
        // The overlay starts fully opaque black, so the first room appears by fading in.
        Fader.gameObject.SetActive(true);
        fadeTime = -1;
        Fader.color = new Color(0, 0, 0, 1);

        roomLoader = GetComponent<RoomLoader>();
        playerInput = GetComponent<PlayerInput>();
        playerMove = Player.GetComponent<PlayerMove>();
        playerInventory = Player.GetComponent<PlayerInventory>();
        battlePanel = BattlePanel.GetComponent<BattlePanel>();

        // Movement and input events feed PlayerMoving and MouseDown, which rely on the components
        // cached just above.
        playerMove.PlayerMoved += PlayerMoved;
        playerMove.PlayerMoving += PlayerMoving;
        playerInput.MouseDown += MouseDown;

        pathFinding = new PathFinding(Map);
        // The attack lists must be loaded before ReplayGame, because inventory setup reads
        // kindAttacks[0] and room loading receives both lists.
        LoadAttacks("kind_attacks", kindAttacks);
        LoadAttacks("mean_attacks", meanAttacks);
        LoadWeaknesses("weaknesses", weaknesses);
        ReplayGame(RoomNumber);
    }

    /// <summary>
    /// Starts alpha at the opposite end of the fade: direction 1 goes from clear (0) to black, -1
    /// from black (1) to clear.
    /// </summary>
    private void StartFade(float direction)
    {
        fadeTime = 0;
        fadeAlpha = direction > 0 ? 0 : 1;
        fadeDirection = direction;
        Fader.gameObject.SetActive(true);
    }

    private void InitializePlayerInventory()
    {
        playerInventory.Clear();
        // Each new game starts with only the first kind attack; an empty kindAttacks list makes
        // this index throw.
        playerInventory.AddAttackItem(kindAttacks[0], true, 1);
    }
    
    /// <summary>
    /// Reads a root-level resource where each non-blank line is 'type~modifier~text': the type is
    /// matched to AttackType ignoring case, and the modifier is parsed with the invariant culture
    /// so '.' works as the decimal point under any locale. Lines with fewer than three fields, an
    /// unknown type or a bad number throw.
    /// </summary>
    private void LoadWeaknesses(string resourceName, List<Weakness> weaknesses)
    {
        // The list is cleared first, so loading again replaces the entries rather than appending.
        weaknesses.Clear();
        var textAsset = Resources.Load(resourceName) as TextAsset;
        using (StringReader reader = new StringReader(textAsset.text))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (string.IsNullOrEmpty(line))
                    continue;

                var lineSplit = line.Split('~');
                var weakness = new Weakness
                {
                    AttackType = (AttackType)Enum.Parse(typeof(AttackType), lineSplit[0], true),
                    ResistanceModifier = float.Parse(lineSplit[1], CultureInfo.InvariantCulture),
                    Text = lineSplit[2]
                };
                weaknesses.Add(weakness);
            }
        }
    }

    /// <summary>
    /// Reads Resources/Items/&lt;name&gt;, one 'type~damage~title~text' entry per non-blank line;
    /// for example 'gift~20~Flowers~...' gives a Gift attack of 20 damage. Any fields after the
    /// fourth are ignored, and short or malformed lines throw.
    /// </summary>
    private void LoadAttacks(string resourceName, List<AttackItem> attacks)
    {
        attacks.Clear();
        var textAsset = Resources.Load("Items/" + resourceName) as TextAsset;
        using (StringReader reader = new StringReader(textAsset.text))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (string.IsNullOrEmpty(line))
                    continue;

                var lineSplit = line.Split('~');
                var attackItem = new AttackItem
                {
                    AttackType = (AttackType)Enum.Parse(typeof(AttackType), lineSplit[0], true),
                    Damage = int.Parse(lineSplit[1]),
                    Title = lineSplit[2],
                    Text = lineSplit[3]
                };
                attacks.Add(attackItem);
            }
        }
    }

    private void ResetUI()
    {
        WinPanel.SetActive(false);
        LosePanel.SetActive(false);
        BattlePanel.SetActive(false);
        PickupPanel.SetActive(false);
    }

    /// <summary>
    /// Stops movement before the map is rebuilt so no path from the previous room keeps running,
    /// then moves the player to the new room's spawn point.
    /// </summary>
    private void LoadRoom()
    {
        playerMove.Stop();
        roomLoader.LoadRoom(RoomNumber, Map, weaknesses, kindAttacks, meanAttacks);
        Player.position = Map.PlayerSpawn;
    }

    /// <summary>
    /// Advances the room counter and picks music: boss music in the final room, otherwise main
    /// music. Moving from room 0, which plays menu music in ReplayGame, into room 1 also sets
    /// player health to 100.
    /// </summary>
    private void NextRoom()
    {
        RoomNumber++;
        LoadRoom();
        if (RoomNumber == FinalRoomNumber)
        {
        	Sounds.PlayBossMusic();
        }
        else if (RoomNumber > 0)
        {
			Sounds.PlayMainMusic();
			if (RoomNumber == 1)
			{
			    var player = Player.GetComponent<Player>();
			    player.Health = 100;
			}
		}
    }

    /// <summary>
    /// Tests only the map node under the position, unlike the distance checks used for items and
    /// enemies.
    /// </summary>
    private bool DoorIsNear(Vector2 position)
    {
        var node = Map.GetNode(position);
        return node.IsDoor;
    }
    
    /// <summary>
    /// Returns the first child of Items within ItemPickupDistance in child order, so only one item
    /// is picked up per call even if several are in range.
    /// </summary>
    private bool ItemIsNear(Vector2 position, out Item item)
    {
        for (int i = 0; i < Items.childCount; i++)
        {
            var child = Items.GetChild(i);
            if (Vector2.Distance(child.position, position) < ItemPickupDistance)
            {
                item = child.GetComponent<Item>();
                return true;
            }
        }
        item = null;
        return false;
    }

    /// <summary>
    /// Same scan over Enemies using EnemyBattleDistance; the first enemy in range in child order is
    /// the one fought.
    /// </summary>
    private bool EnemyIsNear(Vector2 position, out Enemy enemy)
    {
        for (int i = 0; i < Enemies.childCount; i++)
        {
            var child = Enemies.GetChild(i);
            if (Vector2.Distance(child.position, position) < EnemyBattleDistance)
            {
                enemy = child.GetComponent<Enemy>();
                return true;
            }
        }
        enemy = null;
        return false;
    }

    private void SetGameState(GameState newState)
    {
        State = newState;
    }

    /// <summary>
    /// Runs on each movement event. A door takes priority: in the final room or beyond it ends the
    /// game as a win, otherwise it requests the fade to the next room. Items and enemies are
    /// checked only away from doors, and a pickup and a battle can both start in the same step.
    /// </summary>
    private void PlayerMoving(Transform player)
    {
        if (DoorIsNear(player.position))
        {
            if (RoomNumber >= FinalRoomNumber)
            {
                GameOverWin();
                return;
            }
            SetGameState(GameState.FadeOutToNextRoom);
        }
        else
        {
            Item item;
            if (ItemIsNear(player.position, out item))
            {
                PickupItem(item);
            }

            Enemy enemy;
            if (EnemyIsNear(player.position, out enemy))
            {
                BattleBegin(enemy);
            }
        }
    }

    private void PlayerMoved(Transform player)
    {
    }
    
    /// <summary>
    /// An item with a positive HealthIncrease heals; any other item is treated as an attack and
    /// added to the inventory. The object is destroyed so it cannot be collected twice, and setting
    /// pickupTextTime to 0 makes Update hide the message 3 seconds later.
    /// </summary>
    void PickupItem(Item item)
    {
        Sounds.PlayPickup();

        string text;
        if (item.HealthIncrease > 0)
        {
            text = "Confidence boost!";
            Player.GetComponent<Player>().HealthIncrease(item.HealthIncrease);
        }
        else
        {
            text = "Found " + item.Attack.Title;
            playerInventory.AddAttackItem(item.Attack, false, 1);
        }
        
        GameObject.Destroy(item.gameObject);
              
        PickupText.text = text;
        PickupPanel.SetActive(true);
        pickupTextTime = 0;
    }
    
    /// <summary>
    /// Stops walking and hands control to the battle panel along with the mean attacks; while State
    /// is Battle, Update polls the panel for the outcome.
    /// </summary>
    private void BattleBegin(Enemy enemy)
    {
        playerMove.Stop();

        Sounds.PlayBattle();
        BattlePanel.SetActive(true);
        BattlePanel.GetComponent<BattlePanel>().BeginAttack(enemy, meanAttacks);
        SetGameState(GameState.Battle);
    }

    private void GameOverWin()
    {
        Sounds.PlayMenuMusic();
        playerMove.Stop();
        WinPanel.SetActive(true);
        SetGameState(GameState.Win);
    }

    private void GameOverLose()
    {
        Sounds.PlayMenuMusic();
        playerMove.Stop();
        LosePanel.SetActive(true);
        SetGameState(GameState.Lose);
    }

    /// <summary>
    /// Rounds the click to the nearest tile. A passable tile becomes the path's end (Target mode);
    /// on any other tile Touch mode drops the last step, so the player stops beside it. Clicks are
    /// ignored outside Explore, including during fades and battles.
    /// </summary>
    private void MouseDown(Vector2 mousePosition)
    {
        var position = new Vector2(Mathf.RoundToInt(mousePosition.x), Mathf.RoundToInt(mousePosition.y));

        if (State == GameState.Explore)
        {
            PathFindingMode mode = PathFindingMode.Touch;
            if (Map.GetPassable(position))
                mode = PathFindingMode.Target;

            if (pathFinding.GetPathAStar(Player.position, position, path, used, mode))
            {
                playerMove.SetPath(path);
            }
        }
    }

    /// <summary>
    /// Closes all panels and resumes exploring in the same room.
    /// </summary>
    void BattleWon()
    {
        ResetUI();
        SetGameState(GameState.Explore);
    }

    void BattleLost()
    {
        ResetUI();
        GameOverLose();
    }
    
    /// <summary>
    /// Room 0 gets menu music, the final room boss music, any other room main music. The room is
    /// loaded before the inventory and player are reset, and FadeInToExplore makes Update fade in
    /// from whatever the overlay currently shows.
    /// </summary>
    private void ReplayGame(int startingRoom)
    {
        if (startingRoom == 0)
        {
            Sounds.PlayMenuMusic();
        }
        else if (startingRoom == FinalRoomNumber)
        {
        	Sounds.PlayBossMusic();
        }
        else
        {
            Sounds.PlayMainMusic();
        }

        ResetUI();
        RoomNumber = startingRoom;
        LoadRoom();
        InitializePlayerInventory();
        Player.GetComponent<Player>().Reset();
        SetGameState(GameState.FadeInToExplore);
    }

    public void Replay()
    {
        // Only changes the state; Update fades to black and then calls ReplayGame(0).
        SetGameState(GameState.FadeOutToReplay);
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Each block tests State on its own, so a state set by an earlier block is handled by a later
    /// block in the same frame: when the replay fade ends, ReplayGame sets FadeInToExplore and the
    /// block further down starts that fade at once.
    /// </summary>
    void Update()
    {           
        if (State == GameState.DelayToExplore)
        {
            // The first frame in this state only arms the timer; the delay then lasts 0.55 seconds
            // of accumulated frame time.
            if (delayTime < 0)
            {
                delayTime = 0;
                return;
            }
            else
            {
                delayTime += Time.deltaTime;
                if (delayTime >= 0.55f)
                {
                    delayTime = -1;
                    SetGameState(GameState.FadeInToExplore);
                }
            }
        }
        
        if (State == GameState.FadeOutToReplay)
        {
            if (fadeTime < 0)
            {
                StartFade(1);
                return;
            }
            else
            {
                // At rate 1.5 a fade takes about two thirds of a second: fadeTime runs from 0 to 1
                // while alpha moves the same amount in fadeDirection, e.g. 0 to 1 when darkening.
                fadeTime += Time.deltaTime * 1.5f;
                fadeAlpha += Time.deltaTime * 1.5f * fadeDirection;
                Fader.color = new Color(0, 0, 0, fadeAlpha);
                if (fadeTime >= 1)
                {
                    fadeTime = -1;
                    // Restarts from room 0 whatever room the game began in.
                    ReplayGame(0);
                }
            }
        }
        
        if (State == GameState.FadeOutToNextRoom)
        {
            if (fadeTime < 0)
            {
                StartFade(1);
                return;
            }
            else
            {
                fadeTime += Time.deltaTime * 1.5f;
                fadeAlpha += Time.deltaTime * 1.5f * fadeDirection;
                Fader.color = new Color(0, 0, 0, fadeAlpha);
   
                if (fadeTime >= 1)
                {
                    fadeTime = -1f;
                    // The new room is built while the screen is black; DelayToExplore then pauses
                    // before the fade in.
                    NextRoom();
                    SetGameState(GameState.DelayToExplore);
                }
            }
        }
        
        if (State == GameState.FadeInToExplore)
        {
            if (fadeTime < 0)
            {
                StartFade(-1);
                return;
            }
            else
            {
                fadeTime += Time.deltaTime * 1.5f;
                fadeAlpha += Time.deltaTime * 1.5f * fadeDirection;
                Fader.color = new Color(0, 0, 0, fadeAlpha);

                if (fadeTime >= 1)
                {
                    fadeTime = -1f;
                    // Once fully clear, the overlay is hidden so it no longer covers the scene.
                    Fader.gameObject.SetActive(false);
                    SetGameState(GameState.Explore);
                }
            }
        }

        if (State == GameState.Battle)
        {
            // Waits until the panel reports the battle is over, then branches on its Won flag.
            if (!battlePanel.Battling)
            {
                if (battlePanel.Won)
                {
                    BattleWon();
                }
                else
                {
                    BattleLost();
                }
            }
        }
        
        // Hides the pickup message after it has been shown for 3 seconds.
        if (pickupTextTime >= 0)
        {
            pickupTextTime += Time.deltaTime;
            if (pickupTextTime >= 3f)
            {
                PickupPanel.SetActive(false);
                pickupTextTime = -1;
            }
        }
    }
}
