/// <summary>
/// Kinds of bonus: to earnings, integer, percent, money or temporary.
/// </summary>
public enum BonusType
{
	BonusToEarnings, Integer, Percent, Money, TemporaryBonus
}
