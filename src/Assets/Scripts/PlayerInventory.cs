/*
 * Stores attack items with their counts; permanent entries are never used up. AddAttackItem merges
 * entries by item reference, while UseAttack decrements a count and removes the entry at zero,
 * which shifts later indices down by one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class InventoryItem {

    public bool Permanent;
    public AttackItem Item;
    public int Quantity;

}

public class PlayerInventory : MonoBehaviour {

    public List<InventoryItem> AttackItems = new List<InventoryItem>();

    public int AttackItemCount {
        get {
            return AttackItems.Count;
        }
    }

    public InventoryItem GetAttack(int index) {
        return AttackItems[index];
    }

    public void UseAttack(int index) {

        var item = AttackItems[index];

        if (!item.Permanent) {
            item.Quantity -= 1;

            // Removal shifts every later entry down, so an index held by a caller may now point
            // past the end.
            if (item.Quantity <= 0) {
                AttackItems.RemoveAt(index);
            }
        }

    }

    public void Clear() {
        AttackItems.Clear();
    }

    public void AddAttackItem(AttackItem attackItem, bool permanent=false, int quantity=1) {

        // Matching is by reference. Adding an item that is already held only raises its quantity
        // and keeps the existing Permanent flag, ignoring the one passed in.
        var found = AttackItems.FirstOrDefault(i => i.Item == attackItem);

        if (found == null) { 
            found = new InventoryItem { Item = attackItem, Permanent = permanent };
            AttackItems.Add(found);
        }

        found.Quantity += quantity;

    }
}
