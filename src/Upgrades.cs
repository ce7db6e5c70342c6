/*
 * Serializable record grouping one company's name with its upgrade entries.
 */
using System;
[Serializable]
public  class Upgrades
{
    public string company_name;
    public Upgrade[] company_upgrades;
}
