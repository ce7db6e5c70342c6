/*
 * Saved subassemblies, how many were created, and the time left.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SubassembliesData
{
    public List<SubassemblyData> subassemblies = new List<SubassemblyData>();
    public int numberOfCreatedSubassemblies;
    public float timeLeft;
}
