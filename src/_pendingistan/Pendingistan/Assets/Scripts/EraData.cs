using System;

[Serializable]
public class EraData
{
    public int era;
}
