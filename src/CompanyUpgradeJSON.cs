/*
 * One upgrade as a name and a level, for JSON.
 */
using System;

[Serializable]
public class CompanyUpgradeJSON
{
	public string name;
	public int level;
}
