/*
 * Holds the list of bankrupt players, which starts empty rather than null.
 */
using System.Collections.Generic;

public class BankruptcyContainer {
    public List<BankruptPlayer> bankrupt_players = new List<BankruptPlayer>();
}
