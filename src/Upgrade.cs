/*
 * Serializable pair of an upgrade's name and its level, stored as text.
 */
using System;
[Serializable]
public class Upgrade
{
    public string name;
    public string level;
}
