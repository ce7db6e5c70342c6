/// <summary>
/// Builds backend request URLs by appending resource paths to a versioned production base.
/// Company-scoped builders read the company, or for refunds the nick, from
/// Singleton&lt;Player&gt;.Instance when called, so that value must already be set; the rest take
/// names as arguments. Inputs are concatenated exactly as given.
/// </summary>
public static class ApiUrls
{
    public const string _BASE_API_URL = "https://api-prod.game-backend.example";
    public const string _STAGE_API_URL = "https://api-stage.game-backend.example";
    /// <summary>
    /// Static initializers run in textual order, so this must stay above the fields that use it; if
    /// it were declared below them, they would see null and become just "/register" and so on.
    /// </summary>
    private static readonly string BaseUrl = "https://api-prod.game-backend.example/v1";
    public static readonly string register = BaseUrl + "/register";
    public static readonly string companies = BaseUrl + "/companies";
    public static readonly string countries = BaseUrl + "/countries";
    /// <summary>
    /// Yields the same string as companies.
    /// </summary>
    public static readonly string registerCompany = BaseUrl + "/companies";
    public static readonly string time = BaseUrl + "/time";
    public static string GetCompanyMembers()
    {
        // For company "Acme" this returns .../v1/companies/Acme/members.
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/members";
    }

    public static string GetOrAddCompanyUpgrade()
    {
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/upgrades";
    }

    public static string UpdateCompanyUpgrade(string id)
    {
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/upgrades/" + id;
    }

    public static string GetOrAddCompanyChatMessage()
    {
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/messages";
    }

    public static string GetNumberOfChatMessages()
    {
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/messages/count";
    }

    public static string GetOrModifyCompany(string company_name)
    {
        return BaseUrl + "/companies/" + company_name;
    }

    public static string DissolveCompany(string nick)
    {
        // Unlike the other company routes, the nick travels as a query parameter, e.g.
        // .../companies/Acme?nick=bob.
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "?nick=" + nick;
    }

    public static string GetOrSetCompanyPasswordHash(string company_name)
    {
        return BaseUrl + "/companies/" + company_name + "/password";
    }

    public static string GetOrSetPlayerData(string nick)
    {
        return BaseUrl + "/players/" + nick;
    }

    public static string GetRefund()
    {
        // Keyed by the player's nick rather than the company.
        return BaseUrl + "/players/" + Singleton<Player>.Instance.nick + "/admin_overrides";
    }

    public static string GetPlayerRanking(string country_code, string period)
    {
        // Country and period are path segments in that order, e.g. country "DE" and period "p"
        // give .../player_ranking/DE/p.
        return BaseUrl + "/player_ranking/" + country_code + "/" + period;
    }

    public static string GetCompanyRanking(string period)
    {
        return BaseUrl + "/companies/ranking/" + period;
    }

    public static string GetFansBattleResults()
    {
        return BaseUrl + "/countries/war_of_fans";
    }

    public static string GetMiniGameResults(string companyName, bool yesterday)
    {
        // bool.ToString gives "True" or "False"; lowering makes the query read yesterday=true or
        // yesterday=false.
        return BaseUrl + "/companies/" + companyName + "/mini_game?yesterday=" + yesterday.ToString().ToLower();
    }

    public static string SetMiniGameResults(string companyName)
    {
        return BaseUrl + "/companies/" + companyName + "/mini_game";
    }

    public static string GetOrAddBankruptPlayer()
    {
        // The path is keyed by company name even though it sits under /players.
        return BaseUrl + "/players/bankrupts/" + Singleton<Player>.Instance.company;
    }

    public static string JoinCompany(string company_name)
    {
        return BaseUrl + "/companies/" + company_name + "/join";
    }

    public static string LeaveCompany()
    {
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/leave";
    }

    public static string KickPlayerOutOfCompany()
    {
        return BaseUrl + "/companies/" + Singleton<Player>.Instance.company + "/kick";
    }

    public static string GetAddOrDeleteVote()
    {
        // Voting routes sit under /voting, not /companies, but still use the company name.
        return BaseUrl + "/voting/" + Singleton<Player>.Instance.company + "/votes";
    }

    public static string GetVotingResults()
    {
        return BaseUrl + "/voting/" + Singleton<Player>.Instance.company + "/results";
    }

    public static string AddErrorReport()
    {
        return BaseUrl + "/debug/error_reports";
    }
}
