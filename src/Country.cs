/*
 * A country's code and name, with snake_case field names.
 */
using System;

[Serializable]
public class Country
{
    public string country_code;
    public string country_name;
}
