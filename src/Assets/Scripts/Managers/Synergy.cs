using UnityEngine;

public class Synergy : Singleton<Synergy>
{
    protected Synergy() {}

    [Tooltip("Percent of a car's development price paid back when the development is deployed.")]
    public int deploymentSynergy = 10;
}
