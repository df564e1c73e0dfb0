/*
 * Serializable attack entry: type, title, text and base damage.
 */
using System;

[Serializable]
public class AttackItem
{
    public AttackType AttackType;
    public string Title;
    public string Text;
    public int Damage;
}
