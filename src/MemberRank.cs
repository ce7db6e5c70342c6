/// <summary>
/// Ranks of company members: Prezes, ZastepcaPrezesa and Zwykla.
/// </summary>
public enum MemberRank
{
	Prezes, ZastepcaPrezesa, Zwykla
}
