/*
 * Keeps player health on a 100-point scale: HealthIncrease caps it at 100, and ApplyDamage caps
 * each loss at current health and returns the amount actually taken.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    public int Health = 100;
    public float InsultResistance = 1f;

    public void Reset() {
        Health = 100;
        InsultResistance = 1f;
    }

    public void HealthIncrease(int increase) {
        Health = Mathf.Min(100, Health + increase);
    }

    public int ApplyDamage(int damage) {

        damage = Mathf.Min(Health, damage);

        Health -= damage;

        return damage;
    }
}
