/*
 * Serializable struct that holds the era number.
 */
using System;

[Serializable]
public struct EraData
{
    public int era;
}
