/*
 * Serializable bankruptcy state: whether the panel was shown, plus the saved players.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BankruptcyData {
    public bool panelWasShown;
    public List<BankruptPlayer> savedBankruptPlayers = new List<BankruptPlayer>();
}
