[System.Serializable]
public class CompanyInformation
{

	public CompanyDetails details;

	public bool HasEnoughPrestige()
	{
		return Singleton<Player>.Instance.GetPrestige() >= details.prestige;
	}

	public string GetMembersInformation()
	{
		return details.members_count + "/" + GetMembersLimit();
	}

	private int GetMembersLimit()
	{
		// Capacity starts at 10 and grows by 2 per upgrade level, so level 3 allows 16 members.
		return 10 + details.upgrade_level * 2;
	}

	public bool IsFull()
	{
		return details.members_count >= GetMembersLimit();
	}

	public bool CanJoin()
	{
		// Joining needs the player's prestige to meet the company's requirement and a free member
		// slot.
		return HasEnoughPrestige() && !IsFull();
	}

	public CompanyInformation(CompanyDetails companyDetails)
	{
		details = companyDetails;
	}
}
