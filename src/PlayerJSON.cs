/*
 * Data holder for one player's profile, with fields named like the JSON keys they map to.
 */
using Newtonsoft.Json;

public class PlayerJSON
{
    public string nick;

    public string country_code;

    public string company_name;

    public string rank;

    public int money;

    public int money_earned;

    public int fans;

    public int prestige;

    public int crystals;

    public bool is_cheater;
}
