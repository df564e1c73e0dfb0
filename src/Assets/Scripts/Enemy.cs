/*
 * Holds an opponent's stats and turns incoming damage into actual damage: a per-type resistance
 * fraction cuts the amount, and the result is capped at remaining health.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public string Name;
    public string Pronoun;
    public string Rank;
    public Weakness Weakness;
    public float ComplimentResistance = 0.25f;
    public float GiftResistance = 0.25f;
    public float OtherResistance = 0.25f;
    public int Health = 100;
    public int MaxHealth = 100;
    public bool IsBoss;
	
    public string FullName
    {
    	get
    	{
            return Rank + " " + Name;
    	}
    }
	
    public string GetWeaknessText()
    {
    	// The stored text is a format string: {0} receives rank plus name, {1} the pronoun.
    	return string.Format(Weakness.Text, FullName, Pronoun);
    }
	
    public int ApplyDamage(AttackType attackType, int damage)
    {
    	// Example: 40 Compliment damage with resistance 0.25 becomes (int)30; with 20 health left
    	// only 20 is subtracted and returned, so health never drops below zero.
    	switch (attackType)
    	{
    		case AttackType.Compliment:
    			  damage = (int)(damage * (1 - ComplimentResistance));
    			break;
    		case AttackType.Gift:
                  damage = (int)(damage * (1 - GiftResistance));
    			break;
    		case AttackType.Other:
            	  damage = (int)(damage * (1 - OtherResistance));
    			break;
    	}
        damage = Mathf.Min(Health, damage);
	    Health -= damage;
    	return damage;
    }
}
