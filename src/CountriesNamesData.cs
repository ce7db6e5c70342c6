/*
 * Holds country name strings as string-to-string pairs in a public dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class CountriesNamesData
{
    public Dictionary<string, string> names = new Dictionary<string, string>();
}
