/*
 * Company details from the server, read by JsonUtility, so the field names follow the snake_case
 * JSON keys; the dates stay strings.
 */
using System;

[Serializable]
public class CompanyDetails
{
    public string company_name;
    public string description;
    public long fans_count;
    public int members_count;
    public int prestige;
    public int points;
    public int upgrade_level;
    public bool password_protected;
    public bool has_votes;
    public string last_ceo_login_date;
    public string last_ceo_login_date_csharp;
    public string task_solved_date;
    public string voting_started_date;
}
