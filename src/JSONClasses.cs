/*
 * Property-only classes holding one fan-battle entry, and a company ladder alongside the current
 * company's result.
 */
using System.Collections.Generic;

public class FansBattleJSON
{
	public int rank { get; set; }
	public string country_code { get; set; }
	/// <summary>
	/// Unsigned, so the fan count cannot be negative.
	/// </summary>
	public ulong total_fans { get; set; }
}

public class CompanyRankingJSON
{
	public List<CompanyResultJSON> ladder { get; set; }
	public CurrentCompanyResultJSON current_company { get; set; }
}
