using System;

// The player's own values as SaveGame keeps them: the field names are the save keys.
[Serializable]
public class PlayerData {
    public string countryCode;
    public string company;
    /// <summary>
    /// Unsigned, so money totals cannot go negative; crystals and fans are signed.
    /// </summary>
    public ulong money;
    public ulong earnedMoney;
    public ulong earnedMoneyCurrentPrestige;
    public long crystals;
    public long fans;
}
