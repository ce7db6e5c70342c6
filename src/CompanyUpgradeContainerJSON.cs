/*
 * Serializable list of upgrade levels, plus the company points to subtract.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CompanyUpgradeContainerJSON
{
	public List<CompanyUpgradeJSON> upgrades = new List<CompanyUpgradeJSON>();
	public int company_points_to_subtract;
}
