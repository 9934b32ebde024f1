// Stand-in for the game server, on a loopback port, players in memory; its SMS gateway is the console.
// A request is a form posted to /action; a refusal is status 400.
using System.Collections.Specialized;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

public class Player
{
  public string id, phone, nickname, username = "", pass, code, token;
  public Player referrer;
  public int referred, rewarded;
  public Dictionary<string, string> data = new();
  public Dictionary<string, DateTime> synced = new();
}

public class GameServer
{
  readonly List<Player> players = new();
  readonly Dictionary<string, Player> tokens = new();
  readonly Dictionary<string, (string code, DateTime sent, Player changer)> codes = new();

  public static void Main(string[] args)
  {
    new GameServer($"http://127.0.0.1:{args[0]}/");
    Console.WriteLine($"Game server on http://127.0.0.1:{args[0]}/");
    Thread.Sleep(Timeout.Infinite);
  }

  public GameServer(string prefix)
  {
    var listener = new HttpListener();
    listener.Prefixes.Add(prefix);
    listener.Start();
    Task.Run(async () => { while (true) Answer(await listener.GetContextAsync()); });
  }

  void Answer(HttpListenerContext context)
  {
    var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
    var reply = Act(context.Request.Url.AbsolutePath.Trim('/'), form, tokens.GetValueOrDefault(form["token"] ?? ""));
    context.Response.StatusCode = reply == null ? 400 : 200;
    if (reply != null) JsonSerializer.Serialize(context.Response.OutputStream, reply);
    context.Response.Close();
  }

  object Act(string action, NameValueCollection form, Player p)
  {
    string phone = form["phone"] ?? "", user = form["username"] ?? "", key = form["key"] ?? "";
    switch (action)
    {
      case "now":
        return new { date = DateTime.Now.ToString("yyyy-MM-dd"), time = DateTime.Now.ToString("HH:mm:ss") };
      case "register":
        return phone == "" ? null : SendCode(phone, null);
      case "resend":
        if (!codes.TryGetValue(phone, out var last)) return null;
        var delay = (int)(DateTime.Now - last.sent).TotalSeconds;
        if (delay >= 60) SendCode(phone, last.changer);
        return new { delay };
      case "check":
        if (!codes.TryGetValue(phone, out var sent) || sent.code != form["code"]) return null;
        codes.Remove(phone);
        if (sent.changer == null) return SignIn(players.Find(x => x.phone == phone) ?? Create(x => x.phone = phone));
        sent.changer.phone = phone;
        return new { };
      case "login":
        var named = players.Find(x => x.username == user);
        if (user == "" || named != null && named.pass != form["pass"]) return null;
        return SignIn(named ?? Create(x => { x.username = user; x.pass = form["pass"]; }));
    }
    if (p == null) return null;
    switch (action)
    {
      case "nickname":
        if (form["nickname"] is null or "") return null;
        p.nickname = form["nickname"];
        return new { };
      case "username":
        if (user == "" || players.Exists(x => x.username == user && x != p)) return null;
        p.username = user;
        return new { };
      case "setphone":
        return phone == "" ? null : SendCode(phone, p);
      case "setref":
        var owner = players.Find(x => x.code == form["code"]);
        if (owner == null || owner == p || p.referrer != null) return null;
        p.referrer = owner;
        owner.referred++;
        return new { };
      case "refcount":
        return new { count = p.referred - p.rewarded };
      case "refall":
        return new { count = p.referred };
      case "refreward":
        var count = p.referred - p.rewarded;
        p.rewarded = p.referred;
        return new { count };
      case "logout":
        tokens.Remove(form["token"]);
        return new { };
      case "sync":
        foreach (var name in form.AllKeys.Where(k => k != "token"))
        {
          p.data[name] = form[name];
          p.synced[name] = DateTime.Today;
        }
        return new { };
      case "data":
        return new { keys = p.data.Keys, values = p.data.Values };
      case "leaderboard":
        var board = Ranked(key);
        int.TryParse(form["page"], out var page);
        page = Math.Clamp(page, 0, Math.Max(0, (board.Count - 1) / 10));
        return new { page, text = string.Join("\n", board.Skip(page * 10).Take(10).Select(x => Row(board, x, key))) };
      case "myrank":
        var ranked = Ranked(key);
        return ranked.Contains(p) ? new { text = Row(ranked, p, key) } : null;
      case "multi":
        return new { multi = p.token != form["token"] };
      case "leagues":
        return Leagues(DateTime.Now.ToString("yyyy-MM-dd"));
    }
    return null;
  }

  Player Create(Action<Player> set)
  {
    var p = new Player { id = (players.Count + 1).ToString() };
    p.nickname = "player" + p.id;
    p.code = p.id + Random.Shared.Next(1000, 10000);
    set(p);
    players.Add(p);
    return p;
  }

  object SignIn(Player p)
  {
    p.token = Guid.NewGuid().ToString("N");
    tokens[p.token] = p;
    return new { p.id, p.nickname, p.username, p.token, p.code };
  }

  object SendCode(string phone, Player changer)
  {
    var code = Random.Shared.Next(10000, 100000).ToString();
    codes[phone] = (code, DateTime.Now, changer);
    Console.WriteLine($"SMS to {phone}: your code is {code}");
    return new { };
  }

  /// <summary>The daily board: players whose value under the key was synced today, highest number first.</summary>
  List<Player> Ranked(string key) => players.Where(x => x.synced.GetValueOrDefault(key) == DateTime.Today)
    .OrderByDescending(x => double.TryParse(x.data[key], out var value) ? value : 0).ToList();

  static string Row(List<Player> board, Player p, string key) => $"{board.IndexOf(p) + 1}. {p.nickname} {p.data[key]}";

  /// <summary>The leagues of leagues.json, split by their start and end dates against today.</summary>
  static object Leagues(string today)
  {
    var all = JsonSerializer.Deserialize<JsonObject[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "leagues.json")));
    int Since(JsonObject league, string date) => string.CompareOrdinal(today, (string)league[date]);
    JsonArray Where(Func<JsonObject, bool> when) => new(all.Where(when).ToArray());
    return new JsonObject
    {
      ["result"] = "ok",
      ["active"] = Where(l => Since(l, "start") >= 0 && Since(l, "end") <= 0),
      ["commingSoon"] = Where(l => Since(l, "start") < 0),
      ["ended"] = Where(l => Since(l, "end") > 0)
    };
  }
}
