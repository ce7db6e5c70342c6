/// <summary>
/// Rankings by money, fans, prestige or company.
/// </summary>
public enum RankingType
{
	Money, Fans, Prestige, Company
}
