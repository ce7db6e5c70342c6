/*
 * Holds company ranking rows as read from the backend; the current-company variant adds that
 * company's own rank.
 */
using Newtonsoft.Json;

public class CompanyResultJSON
{
    public string company_name { get; set; }

    public int non_cheater_members_count { get; set; }

    public ulong fans_sum { get; set; }
}

public class CurrentCompanyResultJSON
{
    public string company_name { get; set; }

    public int non_cheater_members_count { get; set; }

    public ulong fans_sum { get; set; }

    public int rank { get; set; }
}
