/*
 * A serializable record of one bankrupt player: nick plus two date strings.
 */
using System;

[Serializable]
public class BankruptPlayer {
    public string nick;
    public string date;
    public string bankrupted_at;
}
