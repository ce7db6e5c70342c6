/*
 * Serializable wrapper that holds an array of countries.
 */
using System;

[Serializable]
public class Countries
{
    public Country[] arrayOfCountries;
}
