/*
 * Describes a player ranking response: a ladder of entries plus the requesting player's own entry,
 * which alone carries a rank.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayerResultJSON
{
    public string nick;

    public string country_code;

    public ulong money_earned;

    public ulong fans;
}

public class CurrentPlayerResultJSON
{
    public string nick;

    public string country_code;

    public ulong money_earned;

    public ulong fans;

    public int rank;
}

public class PlayerRankingJSON
{
    public List<PlayerResultJSON> ladder;

    public CurrentPlayerResultJSON current_player;
}
