/*
 * Runs a turn-based exchange between the player and one enemy, shown through UI text and two
 * health bars. BeginAttack must be called first: it stores the enemy and its pool of mean attacks,
 * finds the Player on the inventory's object, resets the status and shows the attack panel. Each
 * attack click hides the panel and runs PerformAttack as a coroutine, which applies the chosen
 * item, then either ends the fight or answers with a random mean attack and shows the panel again.
 * When either side reaches zero health, waitForClick is set, and the next left click in Update
 * clears Battling, with Won holding the outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattlePanel : MonoBehaviour {

    public Text AttackLabel;
    public Text BattleStatusText;
    public Text EnemyBlurbText;
    public RectTransform PlayerHealth;
    public RectTransform EnemyHealth;
    /// <summary>
    /// Seconds paused between each narrated step of a turn.
    /// </summary>
    public float AttackStepDelay = 0.7f;
    /// <summary>
    /// Width of a full health bar; both bars are scaled in proportion to remaining health.
    /// </summary>
    public float HealthBarSize = 162f;

    public PlayerInventory PlayerInventory;
    public GameObject AttackPanel;
    public Sounds Sounds;

    /// <summary>
    /// Not reset by BeginAttack, so the selection carries over between battles; UpdateAttackLabel
    /// wraps it back into range.
    /// </summary>
    private int selectedIndex;
    private AttackItem selectedAttack;
    private Enemy enemy;
    private Player player;
    private bool waitForClick;
    public bool Battling;
    public bool Won;
    private List<AttackItem> meanAttacks;

    public void BeginAttack(Enemy enemy, List<AttackItem> meanAttacks) {

        this.enemy = enemy;

        this.meanAttacks = meanAttacks;

        player = PlayerInventory.GetComponent<Player>();

        // The weakness text is used as a format string, with {0} as the full name and {1} as the
        // pronoun.
        EnemyBlurbText.text = string.Format(enemy.GetWeaknessText(), enemy.FullName, enemy.Pronoun);

        UpdatePlayerHealth();
        UpdateEnemyHealth();

        UpdateAttackLabel(0);

        AttackPanel.SetActive(true);

        ClearStatus();
        AddStatus("Ready your attack!");

        // Cleared so a click left over from an earlier ended battle cannot end this one.
        waitForClick = false;

        Battling = true;
        Won = false;
    }

    private void UpdatePlayerHealth() {

        var size = PlayerHealth.sizeDelta;
        // Player health is on a 100-point scale, so 50 health gives 0.5 * 162 = 81 units of bar.
        size.x = (player.Health / 100f) * HealthBarSize;
        PlayerHealth.sizeDelta = size;
    }

    private void UpdateEnemyHealth() {

        var size = EnemyHealth.sizeDelta;
        // The float cast avoids integer division; for example, 45 of 90 health gives 0.5 * 162 =
        // 81.
        size.x = ((float)enemy.Health / enemy.MaxHealth) * HealthBarSize;
        EnemyHealth.sizeDelta = size;
    }

    private void UpdateAttackLabel(int increment) {

        // With an empty inventory, the label and selectedAttack keep their previous values.
        if (PlayerInventory.AttackItemCount == 0)
            return;

        // C# % keeps the sign of the left operand, so stepping back from index 0 gives -1, which
        // the next check turns into the last index. With 3 items, stepping forward from index 2
        // wraps to 0. With a shrunk list, index 2 and count 2 wrap to 0.
        selectedIndex = (selectedIndex + increment) % PlayerInventory.AttackItemCount;
        if (selectedIndex < 0)
            selectedIndex = PlayerInventory.AttackItemCount - 1;

        var item = PlayerInventory.GetAttack(selectedIndex);

        selectedAttack = item.Item;

        var text = selectedAttack.Title;
        if (item.Permanent) {
            text = text + " (∞)";
        } else {
            text = text + " (" + item.Quantity + ")";
        }

        AttackLabel.text = text;
    }

    public void PreviousButtonClick() {
        UpdateAttackLabel(-1);
    }

    public void NextButtonClick() {
        UpdateAttackLabel(1);
    }

    private void ClearStatus() {
        BattleStatusText.text = string.Empty;
    }

    private void AddStatus(string text) {
        BattleStatusText.text += text + "\n";
    }

    private IEnumerator PerformAttack() {

        ClearStatus();
        AddStatus("<color=blue>You</color> prepare to unleash your attack...");
        yield return new WaitForSeconds(AttackStepDelay);

        Sounds.PlayAttack();
        AddStatus("\n<i><color=green>" + string.Format(selectedAttack.Text, enemy.FullName, enemy.Pronoun) + "</color></i>\n");
        yield return new WaitForSeconds(AttackStepDelay);

        // UseAttack may remove the entry when its quantity runs out, which is why selectedAttack
        // was captured earlier and is still used for the damage below.
        PlayerInventory.UseAttack(selectedIndex);

        Sounds.PlayHit();
        var damage = enemy.ApplyDamage(selectedAttack.AttackType, selectedAttack.Damage);

        var message = string.Format("<color=blue>{0}</color> suffers a <color=red>{1:N0}</color> point improvement to {2} self-esteem.", enemy.FullName, damage, enemy.Pronoun);
        AddStatus(message);

        UpdateEnemyHealth();

        // Win branch: the enemy object is destroyed and the coroutine ends without showing the
        // attack panel again, leaving only the click in Update to finish the battle.
        if (enemy.Health == 0) {

            if (enemy.IsBoss) {
                AddStatus(string.Format("<color=blue>{0}</color> has realized that she is a good mother after all and goes to give her boys hugs, leaving you free to disarm the nuclear missile and save the world.", enemy.FullName, enemy.Pronoun));
            } else {
                AddStatus(string.Format("<color=blue>{0}</color> has such a positive outlook on life that he leaves {1} post to pursue better opportunities.", enemy.FullName, enemy.Pronoun));
            }

            AddStatus("\nClick to move on...");
            Sounds.PlayKill();
            Destroy(enemy.gameObject);
            Won = true;
            waitForClick = true;
            yield break;
        }

        yield return new WaitForSeconds(AttackStepDelay);

        AddStatus(string.Format("<color=blue>{0}</color> readies {1} response...", enemy.FullName, enemy.Pronoun));
        yield return new WaitForSeconds(AttackStepDelay);

        Sounds.PlayAttack();
        // The int overload of Random.Range excludes the upper bound, so any entry can be picked;
        // meanAttacks must not be empty.
        var insult = meanAttacks[Random.Range(0, meanAttacks.Count)];
        AddStatus("\n<i><color=purple>" + insult.Text + "</color></i>\n");
        yield return new WaitForSeconds(AttackStepDelay);

        Sounds.PlayHit();
        damage = insult.Damage;
        // Player.ApplyDamage caps the loss at current health, so health can land on exactly zero
        // for the check below.
        player.ApplyDamage(damage);

        message = string.Format("<color=blue>You</color> suffer a <color=red>{0:N0}</color> point blow to your self-esteem.", damage);
        AddStatus(message);

        UpdatePlayerHealth();

        // Lose branch: like the win branch, it leaves the panel hidden and waits for a click, with
        // Won set to false.
        if (player.Health == 0) {
            AddStatus("<color=blue>You</color> have failed as a mother.");
            AddStatus("\nClick to move on...");
            Sounds.PlayDie();
            Won = false;
            waitForClick = true;
            yield break;
        }

        yield return new WaitForSeconds(AttackStepDelay);

        AddStatus("Ready your next attack!");

        // Re-wraps the selection, because UseAttack may have removed an entry, and refreshes the
        // shown quantity.
        UpdateAttackLabel(0);

        AttackPanel.SetActive(true);

        yield return null;
    }

    public void AttackButtonClick() { 
        // Hiding the panel first stops a second click from starting another coroutine mid-turn.
        AttackPanel.SetActive(false);
        StartCoroutine(PerformAttack());
    }

    void Update () {

        // A click only matters once a battle has ended; clearing Battling is what marks the battle
        // as finished.
        if (waitForClick && Input.GetMouseButtonDown(0)) {

            waitForClick = false;
            Battling = false;

        }

	}
}
