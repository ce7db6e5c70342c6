// Stand-in for the game's REST server: the HTTP listener and the routes of src/ApiUrls.cs (base path /v1).
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static GameServer.GameState;

namespace GameServer;

public class Fail : Exception
{
    public readonly int Code;
    public Fail(int code, string message) : base(message) => Code = code;
}

public class GameServerApp
{
    static readonly string[] Ranks = { "Prezes", "ZastepcaPrezesa", "Zwykla" };
    static readonly string[] Reserved = { "bankrupts", "ranking" };
    readonly HttpListener listener = new();
    PlayerRecord caller;

    public GameState State { get; } = new();
    public int Port { get; }
    public string BaseUrl => "http://127.0.0.1:" + Port;

    internal GameServerApp(int port)
    {
        Port = port;
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        _ = Loop();
    }

    public void Stop() => listener.Close();

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        int code;
        JToken answer;
        try
        {
            string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string[] raw = (ctx.Request.RawUrl ?? "/").Split('?', 2);
            string[] path = raw[0].Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var query = HttpUtility.ParseQueryString(raw.Length > 1 ? raw[1] : "");
            lock (State) (code, answer) = Handle(ctx.Request.HttpMethod, path, query, Parse(text), ctx.Request.Headers["Authorization"]);
        }
        catch (Fail f) { (code, answer) = (f.Code, new JObject { ["errors"] = f.Message }); }
        catch (JsonException e) { (code, answer) = (400, new JObject { ["errors"] = e.Message }); }
        catch (Exception e) { (code, answer) = (500, new JObject { ["errors"] = e.Message }); }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer?.ToString(Formatting.None) ?? "");
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    static JObject Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return new JObject();
        if (text.TrimStart().StartsWith('{')) return JObject.Parse(text);
        var form = HttpUtility.ParseQueryString(text);
        var o = new JObject();
        foreach (string key in form.AllKeys.Where(k => k != null)) o[key] = form[key];
        return o;
    }

    (int, JToken) Handle(string method, string[] route, NameValueCollection query, JObject body, string auth)
    {
        if (route.Length == 0 || route[0] != "v1") throw new Fail(404, "unknown route");
        route = route[1..];
        string token = auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : "";
        caller = null;
        if (token != "" && !(method == "POST" && route is ["register"]))
        {
            caller = State.Players.Values.FirstOrDefault(p => p.Token == token) ?? throw new Fail(401, "invalid auth token");
            caller.LastSeen = State.Now;
        }
        return (method, route) switch
        {
            ("POST", ["register"]) => Register(body),
            ("GET", ["time"]) => Ok(new JObject { ["datetime"] = Text(State.Now) }),
            ("GET", ["countries"]) => Ok(new JArray(Countries.Select(c => new JObject { ["country_code"] = c.Code, ["country_name"] = c.Name }))),
            ("GET", ["countries", "war_of_fans"]) => Ok(State.FansBattle()),
            ("GET", ["player_ranking", var scope, var kind]) => Ok(State.PlayerRanking(scope, kind, caller)),
            ("GET", ["companies", "ranking", var period]) => Ok(State.CompanyRanking(period, caller)),
            ("GET", ["companies", "ranking"]) => Ok(State.CompanyRanking("", caller)), // a player without a company sends no name
            ("GET", ["companies"]) => Ok(ListCompanies(query["search"] ?? "", query["random_order"] == "true")),
            ("POST", ["companies"]) => CreateCompany(Str(body["company_name"])?.Trim() ?? ""),
            ("GET", ["companies", var c]) => Ok(State.Details(Company(c))),
            ("PUT", ["companies", var c]) => ModifyCompany(Company(c), body),
            ("DELETE", ["companies", var c]) => Dissolve(Company(c), query["nick"]),
            ("GET", ["companies", var c, "members"]) => Ok(Members(c)),
            ("GET", ["companies", var c, "password"]) => PasswordHash(Company(c)),
            ("PUT", ["companies", var c, "password"]) => SetPassword(Company(c), Str(body["password_hash"])),
            ("POST", ["companies", var c, "join"]) => Join(Company(c), Str(body["password_hash"]) ?? ""),
            ("POST", ["companies", var c, "leave"]) => Leave(Company(c), Str(body["nick"])),
            ("POST", ["companies", var c, "kick"]) => Kick(Company(c), Str(body["kick"]) ?? Str(body["nick"])),
            ("GET", ["companies", var c, "upgrades"]) => Ok(Upgrades(Company(c))),
            ("POST", ["companies", var c, "upgrades"]) => BuyUpgrades(Company(c),
                (body["upgrades"] as JArray ?? new JArray()).Select(u => (Str(u["name"]), (int)Long(u["level"]))), Long(body["company_points_to_subtract"])),
            ("PUT", ["companies", var c, "upgrades", var name]) => BuyUpgrades(Company(c),
                new[] { (name, (int)Long(body["upgrade_level"])) }, Long(body["company_points_to_subtract"])),
            ("GET", ["companies", var c, "messages"]) => Ok(Messages(Company(c))),
            ("POST", ["companies", var c, "messages"]) => AddMessage(Company(c), Str(body["message"]) ?? Str(body["text"]) ?? Str(body["hash"])),
            ("GET", ["companies", var c, "messages", "count"]) => Ok(new JObject { ["count"] = Company(c).Messages.Count }),
            ("GET", ["companies", var c, "mini_game"]) => Ok(State.MiniGame(Company(c), query["yesterday"] == "true")),
            ("POST", ["companies", var c, "mini_game"]) => AddScore(Company(c), Long(body["score"])),
            ("GET", ["players", "bankrupts", var c]) => Ok(Bankrupts(c)),
            ("POST", ["players", "bankrupts", var c]) => AddBankrupt(Company(c), Str(body["nick"])),
            ("GET", ["players", var n, "admin_overrides"]) => TakeRefund(Player(n)),
            ("GET", ["players", var n]) => Ok(State.PlayerJson(Player(n))),
            ("PUT", ["players", var n]) => UpdatePlayer(Player(n), body),
            ("GET", ["voting", var c, "votes"]) => Ok(Votes(Company(c))),
            ("POST", ["voting", var c, "votes"]) => Vote(Company(c), Str(body["vote"])),
            ("DELETE", ["voting", var c, "votes"]) => CloseVoting(Company(c)),
            ("GET", ["voting", var c, "results"]) => Ok(State.VotingResults(Company(c), (int)Long(query["offset"]), query["limit"] == null ? int.MaxValue : (int)Long(query["limit"]))),
            ("POST", ["debug", "error_reports"]) => AddErrorReport(body),
            _ => throw new Fail(404, "unknown route"),
        };
    }

    static (int, JToken) Ok(JToken answer) => (200, answer);
    PlayerRecord Me() => caller ?? throw new Fail(401, "missing auth token");
    CompanyRecord Company(string name) => State.Companies.GetValueOrDefault(name) ?? throw new Fail(404, "company does not exist");
    PlayerRecord Player(string nick) => State.Players.GetValueOrDefault(nick) ?? throw new Fail(404, "player does not exist");
    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    PlayerRecord Member(CompanyRecord c, params string[] ranks)
    {
        var me = Me();
        if (!Same(me.Company, c.Name)) throw new Fail(403, "not a member of this company");
        if (ranks.Length > 0 && !ranks.Contains(me.Rank)) throw new Fail(403, "rank " + me.Rank + " may not do this");
        return me;
    }

    static void Validate(string name, string what)
    {
        if (name.Length > 16 || !Regex.IsMatch(name, "^[0-9a-zA-Z][0-9a-zA-Z-_ ]+[0-9a-zA-Z-_]$") || name.Contains("  ")) throw new Fail(422, what + " is invalid");
    }

    (int, JToken) Register(JObject body)
    {
        string nick = Str(body["nick"])?.Trim() ?? "";
        bool migration = Str(body["migration"])?.ToLowerInvariant() is "1" or "true";
        Validate(nick, "nick");
        if (State.Players.TryGetValue(nick, out var p) || Reserved.Contains(nick.ToLowerInvariant()))
        {
            if (!migration || p == null) throw new Fail(409, "nick already exists");
        }
        else if (migration) throw new Fail(404, "player does not exist");
        else State.Players[nick] = p = new PlayerRecord { Nick = nick };
        p.Token = Guid.NewGuid().ToString("N");
        p.LastSeen = State.Now;
        return (201, new JObject { ["nick"] = p.Nick, ["auth_token"] = p.Token });
    }

    (int, JToken) UpdatePlayer(PlayerRecord target, JObject body)
    {
        var me = Me();
        var fields = body.Properties().Where(x => x.Name is not ("nick" or "company_name" or "rank")).ToList();
        if (me != target && fields.Count > 0) throw new Fail(403, "cannot change another player's data");
        if (body["rank"] != null)
        {
            string rank = Str(body["rank"]);
            if (!Ranks.Contains(rank)) throw new Fail(400, "unknown rank");
            if (me.Rank != "Prezes" || !Same(target.Company, me.Company)) throw new Fail(403, "only the president of the player's company sets ranks");
            if (me == target && rank != "Prezes") throw new Fail(409, "the president hands the office over by making another member president");
            if (me != target && rank == "Prezes") me.Rank = "ZastepcaPrezesa";
            target.Rank = rank;
        }
        foreach (var field in fields) target.Data[field.Name] = field.Value;
        return Ok(State.PlayerJson(target));
    }

    JArray ListCompanies(string search, bool randomOrder)
    {
        var list = State.Companies.Values.Where(c => c.Name.StartsWith(search, StringComparison.OrdinalIgnoreCase)).Select(State.Details);
        list = randomOrder ? list.OrderBy(_ => Random.Shared.Next())
            : list.OrderByDescending(d => (decimal)d["fans_count"]).ThenBy(d => (string)d["company_name"], StringComparer.OrdinalIgnoreCase);
        return new JArray(list.Take(50));
    }

    (int, JToken) CreateCompany(string name)
    {
        var me = Me();
        Validate(name, "company name");
        if (State.Companies.ContainsKey(name) || Reserved.Contains(name.ToLowerInvariant())) throw new Fail(409, "company name already exists");
        if (me.Company != null) throw new Fail(409, "player is already a member of company " + me.Company);
        var c = State.Companies[name] = new CompanyRecord { Name = name };
        (me.Company, me.Rank) = (name, "Prezes");
        return (201, State.Details(c));
    }

    (int, JToken) ModifyCompany(CompanyRecord c, JObject body)
    {
        var me = Member(c, "Prezes", "ZastepcaPrezesa");
        if (body["description"] == null && body["prestige"] == null) throw new Fail(400, "nothing to change");
        if (body["prestige"] != null && me.Rank != "Prezes") throw new Fail(403, "only the president sets the requirements");
        if (body["description"] != null) c.Description = Str(body["description"]) ?? "";
        if (body["prestige"] != null) c.Prestige = (int)Long(body["prestige"]);
        return Ok(State.Details(c));
    }

    (int, JToken) Dissolve(CompanyRecord c, string nick)
    {
        var me = Member(c, "Prezes");
        if (nick != null && !Same(nick, me.Nick)) throw new Fail(403, "nick does not match the auth token");
        foreach (var p in State.Members(c.Name).ToList()) (p.Company, p.Rank) = (null, null);
        State.Companies.Remove(c.Name);
        return Ok(new JObject { ["company_name"] = c.Name, ["dissolved"] = true });
    }

    JObject Members(string company) => new JObject { ["company_members"] = new JArray(State.Members(company).Select(State.MemberJson)) };

    (int, JToken) PasswordHash(CompanyRecord c)
    {
        Member(c, "Prezes");
        return Ok(new JObject { ["password_hash"] = c.PasswordHash });
    }

    (int, JToken) SetPassword(CompanyRecord c, string hash)
    {
        Member(c, "Prezes");
        c.PasswordHash = hash ?? throw new Fail(400, "password_hash missing");
        return Ok(State.Details(c));
    }

    (int, JToken) Join(CompanyRecord c, string hash)
    {
        var me = Me();
        if (Same(me.Company, c.Name)) return Ok(State.Details(c));
        if (me.Company != null) throw new Fail(409, "player is already a member of company " + me.Company);
        int count = State.Members(c.Name).Count();
        if (count >= State.MemberLimit(c)) throw new Fail(409, "company is full");
        if (c.PasswordHash != "" && hash != c.PasswordHash) throw new Fail(403, "wrong password");
        if (me.Num("prestige") < c.Prestige) throw new Fail(403, "not enough prestige");
        (me.Company, me.Rank) = (c.Name, count == 0 ? "Prezes" : "Zwykla");
        return Ok(State.Details(c));
    }

    (int, JToken) Leave(CompanyRecord c, string nick)
    {
        var me = Member(c);
        if (nick != null && !Same(nick, me.Nick)) throw new Fail(403, "nick does not match the auth token");
        if (me.Rank == "Prezes" && State.Members(c.Name).Count() > 1) throw new Fail(409, "the president cannot leave the company");
        (me.Company, me.Rank) = (null, null);
        c.Votes.Remove(me.Nick);
        if (!State.Members(c.Name).Any()) State.Companies.Remove(c.Name);
        return Ok(Members(c.Name));
    }

    (int, JToken) Kick(CompanyRecord c, string nick)
    {
        var me = Member(c, "Prezes", "ZastepcaPrezesa");
        var target = State.Members(c.Name).FirstOrDefault(p => Same(p.Nick, nick)) ?? throw new Fail(404, "player is not a member of this company");
        if (target == me) throw new Fail(409, "cannot kick yourself");
        if (me.Rank != "Prezes" && target.Rank != "Zwykla") throw new Fail(403, "the right hand may kick only ordinary members");
        (target.Company, target.Rank) = (null, null);
        c.Votes.Remove(target.Nick);
        return Ok(Members(c.Name));
    }

    static JObject Upgrades(CompanyRecord c) => new JObject
    {
        ["company_name"] = c.Name,
        ["company_upgrades"] = new JArray(c.Upgrades.Select(u => new JObject { ["name"] = u.Key, ["level"] = u.Value })),
    };

    (int, JToken) BuyUpgrades(CompanyRecord c, IEnumerable<(string Name, int Level)> upgrades, long points)
    {
        Member(c, "Prezes", "ZastepcaPrezesa");
        var list = upgrades.ToList();
        if (list.Count == 0 || list.Any(u => string.IsNullOrEmpty(u.Name))) throw new Fail(400, "no upgrade given");
        if (list.Any(u => u.Level <= c.Upgrades.GetValueOrDefault(u.Name, 1))) throw new Fail(409, "upgrade is already at this level");
        if (points < 0 || points > c.Points) throw new Fail(409, "not enough company points");
        foreach (var u in list) c.Upgrades[u.Name] = u.Level;
        c.Points -= (int)points;
        c.SpentPoints += (int)points;
        return Ok(Upgrades(c));
    }

    static JObject Messages(CompanyRecord c) => new JObject
    {
        ["company_name"] = c.Name, ["count"] = c.Messages.Count,
        ["messages"] = new JArray(c.Messages.Select(m => new JObject { ["id"] = m.Id, ["nick"] = m.Nick, ["message"] = m.Text, ["created_at"] = Text(m.At), ["date"] = Binary(m.At) })),
    };

    (int, JToken) AddMessage(CompanyRecord c, string text)
    {
        var me = Member(c);
        if (string.IsNullOrWhiteSpace(text)) throw new Fail(400, "message is empty");
        c.Messages.Add(new MessageRecord(c.Messages.Count + 1, me.Nick, text, State.Now));
        return (201, Messages(c));
    }

    (int, JToken) AddScore(CompanyRecord c, long score)
    {
        var me = Member(c);
        if (score < 0) throw new Fail(400, "score is negative");
        State.AddScore(c, me.Nick, score);
        return (201, State.MiniGame(c, false));
    }

    JObject Bankrupts(string company) => new JObject
    {
        ["company_name"] = company,
        ["bankrupt_players"] = new JArray(State.Bankrupts.Where(r => Same(r.Company, company))
            .Select(r => new JObject { ["nick"] = r.Nick, ["date"] = Binary(r.At), ["bankrupted_at"] = Text(r.At) })),
    };

    (int, JToken) AddBankrupt(CompanyRecord c, string nick)
    {
        var me = Member(c);
        if (nick != null && !Same(nick, me.Nick)) throw new Fail(403, "nick does not match the auth token");
        State.Bankrupts.Add(new BankruptRecord(me.Nick, c.Name, State.Now));
        return (201, Bankrupts(c.Name));
    }

    (int, JToken) TakeRefund(PlayerRecord p)
    {
        if (caller != null && caller != p) throw new Fail(403, "refunds are read by their player only");
        return State.Refunds.Remove(p.Nick, out var refund) ? Ok(refund) : Ok(null);
    }

    static JObject Votes(CompanyRecord c) => new JObject
    {
        ["votes"] = new JArray(c.Votes.Select(v => new JObject { ["nick"] = v.Key, ["vote"] = v.Value })),
        ["voting_started_date"] = c.VotingStartedAt is DateTime t ? Text(t) : null,
    };

    (int, JToken) Vote(CompanyRecord c, string nick)
    {
        var me = Member(c);
        var target = State.Members(c.Name).FirstOrDefault(p => Same(p.Nick, nick)) ?? throw new Fail(404, "player is not a member of this company");
        if (target.Rank == "Prezes") throw new Fail(409, "cannot vote for the president");
        c.VotingStartedAt ??= State.Now;
        c.Votes[me.Nick] = target.Nick;
        return (201, Votes(c));
    }

    (int, JToken) CloseVoting(CompanyRecord c)
    {
        Member(c);
        if (c.Votes.Count > 0) State.CloseVoting(c);
        return Ok(State.VotingResults(c, 0, int.MaxValue));
    }

    (int, JToken) AddErrorReport(JObject body)
    {
        body["id"] = State.ErrorReports.Count + 1;
        body["reported_by"] = caller?.Nick;
        body["created_at"] = Text(State.Now);
        State.ErrorReports.Add(body);
        return (201, new JObject { ["id"] = body["id"] });
    }
}
