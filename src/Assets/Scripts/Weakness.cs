/*
 * Data for an enemy weakness: its text, attack type and resistance multiplier.
 */
using UnityEngine;

public class Weakness : MonoBehaviour {

    public string Text;
    public AttackType AttackType;
    public float ResistanceModifier;
}
