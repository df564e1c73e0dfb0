/*
 * Scene pickup that either restores health or grants an attack.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public AttackItem Attack;
    public int HealthIncrease = 0;
}
