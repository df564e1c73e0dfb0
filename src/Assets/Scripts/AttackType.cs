/// <summary>
/// RoomLoader scales enemy resistance only for Compliment, Gift and Other.
/// </summary>
public enum AttackType { Compliment, Gift, Insult, Other }
