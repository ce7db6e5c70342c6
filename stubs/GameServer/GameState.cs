// Stand-in for the game's REST server: the state it keeps in memory and the answers worked out from it.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace GameServer;

public class PlayerRecord
{
    public string Nick, Token, Company, Rank;
    public JObject Data = new JObject();
    public DateTime LastSeen;

    public decimal Num(string key) => decimal.TryParse(GameState.Str(Data[key]), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    public bool IsCheater => GameState.Str(Data["is_cheater"])?.ToLowerInvariant() is "true" or "1";
}

public class CompanyRecord
{
    public string Name, Description = "", PasswordHash = "";
    public int Prestige, Points, SpentPoints;
    public DateTime? TaskSolvedAt, VotingStartedAt;
    public Dictionary<string, int> Upgrades = new();
    public List<MessageRecord> Messages = new();
    public Dictionary<string, string> Votes = new(StringComparer.OrdinalIgnoreCase);
    public List<VotingResultRecord> VotingResults = new();
    public List<ScoreRecord> Scores = new();
}

public record MessageRecord(int Id, string Nick, string Text, DateTime At);
public record ScoreRecord(string Nick, long Score, DateTime At);
public record VotingResultRecord(string First, string Second, string Third, DateTime StartedAt, DateTime EndedAt);
public record BankruptRecord(string Nick, string Company, DateTime At);

public class GameState
{
    public const string HeadOfficeUpgrade = "Większa siedziba spółki";
    public static readonly (string Code, string Name)[] Countries =
    {
        ("US", "United States"), ("GB", "United Kingdom"), ("PL", "Poland"), ("DE", "Germany"), ("BR", "Brazil"),
        ("IN", "India"), ("RU", "Russia"), ("NL", "Netherlands"), ("TR", "Turkey"), ("ES", "Spain"),
        ("AR", "Argentina"), ("AU", "Australia"), ("AT", "Austria"), ("BE", "Belgium"), ("BG", "Bulgaria"),
        ("CA", "Canada"), ("CL", "Chile"), ("CN", "China"), ("CO", "Colombia"), ("HR", "Croatia"),
        ("CZ", "Czech Republic"), ("DK", "Denmark"), ("EG", "Egypt"), ("EE", "Estonia"), ("FI", "Finland"),
        ("FR", "France"), ("GR", "Greece"), ("HU", "Hungary"), ("ID", "Indonesia"), ("IE", "Ireland"),
        ("IL", "Israel"), ("IT", "Italy"), ("JP", "Japan"), ("KR", "Republic of Korea"), ("LV", "Latvia"),
        ("LT", "Lithuania"), ("MX", "Mexico"), ("NO", "Norway"), ("PH", "Philippines"), ("PT", "Portugal"),
        ("RO", "Romania"), ("SK", "Slovakia"), ("SI", "Slovenia"), ("SE", "Sweden"), ("CH", "Switzerland"),
        ("UA", "Ukraine"), ("VN", "Vietnam"), ("ZA", "South Africa"),
    };

    public Func<DateTime> Clock = () => DateTime.UtcNow;
    public readonly Dictionary<string, PlayerRecord> Players = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, CompanyRecord> Companies = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<BankruptRecord> Bankrupts = new();
    public readonly Dictionary<string, JObject> Refunds = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<JObject> ErrorReports = new();

    public DateTime Now => Clock();

    public static string Str(JToken t) => t is JValue { Value: not null } v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : null;
    public static long Long(JToken t) => decimal.TryParse(Str(t), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (long)Math.Clamp(d, long.MinValue, long.MaxValue) : 0;
    public static JValue Int(decimal d) => d < 0 ? new JValue((long)Math.Max(d, long.MinValue)) : new JValue((ulong)Math.Min(d, ulong.MaxValue));
    public static string Text(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "+00:00";
    public static string Binary(DateTime t) => DateTime.SpecifyKind(t, DateTimeKind.Utc).ToBinary().ToString(CultureInfo.InvariantCulture);
    public static DateTime Evening(DateTime t) => t > t.Date.AddHours(23) ? t.Date.AddHours(47) : t.Date.AddHours(23);
    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public IEnumerable<PlayerRecord> Members(string company) => Players.Values.Where(p => Same(p.Company, company));
    public int UpgradeLevel(CompanyRecord c) => Math.Max(0, c.Upgrades.GetValueOrDefault(HeadOfficeUpgrade, 1) - 1);
    public int MemberLimit(CompanyRecord c) => 10 + 2 * UpgradeLevel(c);

    public JObject Details(CompanyRecord c)
    {
        var members = Members(c.Name).ToList();
        var ceo = members.FirstOrDefault(m => m.Rank == "Prezes");
        return new JObject
        {
            ["company_name"] = c.Name, ["description"] = c.Description, ["prestige"] = c.Prestige,
            ["password_protected"] = c.PasswordHash != "", ["members_count"] = members.Count,
            ["fans_count"] = Int(members.Sum(m => m.Num("fans"))), ["points"] = c.Points, ["upgrade_level"] = UpgradeLevel(c),
            ["has_votes"] = c.Votes.Count > 0,
            ["last_ceo_login_date"] = ceo == null ? null : Text(ceo.LastSeen),
            ["last_ceo_login_date_csharp"] = ceo == null ? null : Binary(ceo.LastSeen),
            ["voting_started_date"] = c.VotingStartedAt is DateTime v ? Text(v) : null,
            ["task_solved_date"] = c.TaskSolvedAt is DateTime t ? Binary(t) : null,
        };
    }

    public JObject MemberJson(PlayerRecord p) => new JObject
    {
        ["nick"] = p.Nick, ["money"] = Int(p.Num("money")), ["prestige"] = Int(p.Num("prestige")), ["fans"] = Int(p.Num("fans")), ["rank"] = p.Rank,
    };

    public JObject PlayerJson(PlayerRecord p)
    {
        var o = new JObject
        {
            ["nick"] = p.Nick, ["country_code"] = null, ["company_name"] = p.Company, ["rank"] = p.Rank, ["money"] = 0,
            ["money_earned"] = 0, ["fans"] = 0, ["prestige"] = 0, ["crystals"] = 0, ["is_cheater"] = false,
        };
        o.Merge(p.Data);
        return o;
    }

    public JObject PlayerRanking(string scope, string kind, PlayerRecord caller)
    {
        string field = kind.ToLowerInvariant() switch { "money" => "money_earned", "fans" => "fans", "prestige" => "prestige", _ => throw new Fail(404, "unknown ranking " + kind) };
        bool byCountry = Countries.Any(c => Same(c.Code, scope));
        var me = Players.GetValueOrDefault(scope) ?? caller;
        var list = Players.Values.Where(p => !p.IsCheater && (!byCountry || Same(Str(p.Data["country_code"]), scope)))
            .OrderByDescending(p => p.Num(field)).ThenBy(p => p.Nick, StringComparer.OrdinalIgnoreCase).ToList();
        JObject Row(PlayerRecord p) => new JObject
        {
            ["nick"] = p.Nick, ["country_code"] = Str(p.Data["country_code"]), ["money_earned"] = Int(p.Num("money_earned")),
            ["fans"] = Int(p.Num("fans")), ["prestige"] = Int(p.Num("prestige")),
        };
        int index = me == null ? -1 : list.IndexOf(me);
        var current = index < 0 ? null : Row(me);
        if (current != null) current["rank"] = index + 1;
        return new JObject { ["ladder"] = new JArray(list.Take(100).Select(Row)), ["current_player"] = current };
    }

    public JObject CompanyRanking(string period, PlayerRecord caller)
    {
        var rows = Companies.Values.Select(c => (c.Name, Members: Members(c.Name).Where(p => !p.IsCheater).ToList()))
            .Select(x => new JObject { ["company_name"] = x.Name, ["non_cheater_members_count"] = x.Members.Count, ["fans_sum"] = Int(x.Members.Sum(p => p.Num("fans"))) })
            .OrderByDescending(o => (decimal)o["fans_sum"]).ThenBy(o => (string)o["company_name"], StringComparer.OrdinalIgnoreCase).ToList();
        string mine = Companies.ContainsKey(period) ? period : caller?.Company;
        int index = rows.FindIndex(o => Same((string)o["company_name"], mine));
        var current = index < 0 ? null : (JObject)rows[index].DeepClone();
        if (current != null) current["rank"] = index + 1;
        return new JObject { ["ladder"] = new JArray(rows.Take(100)), ["current_company"] = current };
    }

    public JArray FansBattle() => new JArray(Countries
        .Select(c => (c.Code, Fans: Players.Values.Where(p => !p.IsCheater && Same(Str(p.Data["country_code"]), c.Code)).Sum(p => p.Num("fans"))))
        .OrderByDescending(x => x.Fans).ThenBy(x => x.Code, StringComparer.Ordinal)
        .Select((x, i) => new JObject { ["rank"] = i + 1, ["country_code"] = x.Code, ["total_fans"] = Int(x.Fans) }));

    public long ScoreOfDay(CompanyRecord c, DateTime evening) => c.Scores.Where(s => Evening(s.At) == evening).Sum(s => s.Score);

    public JObject MiniGame(CompanyRecord c, bool yesterday)
    {
        var evening = Evening(Now).AddDays(yesterday ? -1 : 0);
        var scores = c.Scores.Where(s => Evening(s.At) == evening).GroupBy(s => s.Nick, StringComparer.OrdinalIgnoreCase)
            .Select(g => new JObject { ["nick"] = g.First().Nick, ["score"] = g.Sum(s => s.Score) }).OrderByDescending(o => (long)o["score"]);
        return new JObject { ["company_name"] = c.Name, ["scores"] = new JArray(scores) };
    }

    public void AddScore(CompanyRecord c, string nick, long score)
    {
        c.Scores.Add(new ScoreRecord(nick, score, Now));
        var evening = Evening(Now);
        bool solvedToday = c.TaskSolvedAt is DateTime t && Evening(t) == evening;
        if (!solvedToday && ScoreOfDay(c, evening) >= 400 + 100L * (c.Points + c.SpentPoints))
        {
            c.TaskSolvedAt = Now;
            c.Points++;
        }
    }

    public JObject VotingResults(CompanyRecord c, int offset, int limit) => new JObject
    {
        ["voting_results"] = new JArray(c.VotingResults.Skip(offset).Take(limit).Select(r => new JObject
        {
            ["first_place"] = r.First, ["second_place"] = r.Second, ["third_place"] = r.Third,
            ["started_at"] = Text(r.StartedAt), ["date"] = Binary(r.StartedAt), ["ended_at"] = Text(r.EndedAt),
        })),
        ["offset"] = offset, ["limit"] = limit, ["total_voting_results"] = c.VotingResults.Count,
    };

    public void CloseVoting(CompanyRecord c)
    {
        var places = c.Votes.Values.GroupBy(v => v, StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.OrdinalIgnoreCase).Select(g => g.Key).ToList();
        places.RemoveAll(nick => !Same(Players.GetValueOrDefault(nick)?.Company, c.Name));
        if (places.Count > 0)
        {
            foreach (var p in Members(c.Name).Where(p => p.Rank == "Prezes")) p.Rank = "Zwykla";
            Players[places[0]].Rank = "Prezes";
        }
        c.VotingResults.Add(new VotingResultRecord(places.ElementAtOrDefault(0), places.ElementAtOrDefault(1), places.ElementAtOrDefault(2), c.VotingStartedAt ?? Now, Now));
        c.Votes.Clear();
        c.VotingStartedAt = null;
    }
}
