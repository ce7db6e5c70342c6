/*
 * A language's display name and country code, as Settings lists them.
 */
using System;

[Serializable]
public class Language
{
    public string name;
    public string countryCode;
}
