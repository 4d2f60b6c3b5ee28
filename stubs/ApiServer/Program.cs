// Stand-in of the REST API server that the ApiSamples client calls: a small HttpListener program with
// an in-memory store, serving only what the client's samples call (sessions and sign-in, metadata,
// entities with edit mode, queries, notifications, analytics, full text search and jobs). It is not
// the real server; every answer is computed from the request and the store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
  public class Program
  {
    public static void Main(string[] args)
    {
      var server = new Server(args.Length > 0 ? args[0] : "http://localhost:6496/");
      server.Start();
      Console.WriteLine("ApiServer stand-in listening on " + server.Prefix);
      Thread.Sleep(Timeout.Infinite);
    }
  }

  public class Server
  {
    public readonly string Prefix;
    public readonly Store Store = new Store();
    private readonly HttpListener listener = new HttpListener();

    public Server(string prefix)
    {
      Prefix = prefix;
      listener.Prefixes.Add(prefix);
    }

    public void Start()
    {
      listener.Start();
      new Thread(() =>
      {
        while (listener.IsListening)
        {
          HttpListenerContext context;
          try { context = listener.GetContext(); }
          catch (Exception) { break; }
          // A request that the listener has already answered (411 and the like) is passed over.
          try { lock (Store) Handle(context); }
          catch (ObjectDisposedException) { }
        }
      }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
      listener.Stop();
    }

    private class Call
    {
      public HttpListenerContext Context;
      public string Method;
      public string[] Path;
      public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      public JToken Body;
      public Session Session;
      public string SetSession;

      public string Arg(string name)
      {
        return Query.TryGetValue(name, out var value) ? value : null;
      }
    }

    private void Handle(HttpListenerContext context)
    {
      var call = new Call { Context = context, Method = context.Request.HttpMethod };
      JToken result;
      var status = 200;
      try
      {
        var raw = context.Request.RawUrl.Split(new[] { '?' }, 2);
        call.Path = raw[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(WebUtility.UrlDecode).ToArray();
        foreach (var pair in (raw.Length > 1 ? raw[1] : "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
          var parts = pair.Split(new[] { '=' }, 2);
          call.Query[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
        }
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
          var text = reader.ReadToEnd();
          call.Body = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
        }
        result = Route(call);
      }
      catch (ApiError e)
      {
        status = e.Status;
        result = new JObject { ["Message"] = e.Message };
      }
      catch (Exception e)
      {
        status = e is JsonException ? 400 : 500;
        result = new JObject { ["Message"] = e.Message };
      }
      var response = context.Response;
      response.StatusCode = status;
      response.ContentType = "text/json";
      if (status == 401)
        response.Headers["WWW-Authenticate"] = "Basic realm=\"ApiServer\"";
      if (call.SetSession != null)
        response.Headers["Set-Cookie"] = "sid=" + call.SetSession + "; path=/";
      // An empty answer goes chunked: the client reads a Content-Length of 0 as no content at all.
      response.SendChunked = result == null;
      if (result != null)
      {
        var bytes = new UTF8Encoding(false).GetBytes(result.ToString(Formatting.Indented));
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
      }
      response.Close();
    }

    private static ApiError NotFound()
    {
      return new ApiError(404, "Not found");
    }

    private JToken Route(Call call)
    {
      var path = call.Path;
      if (path.Length < 2 || !path[0].Equals("api", StringComparison.OrdinalIgnoreCase)) throw NotFound();
      var head = path[1].ToLowerInvariant();
      if (head == "session" && path.Length == 2) return SessionCall(call);
      if (head != "databases") throw NotFound();
      if (path.Length == 2 && call.Method == "GET") return new JArray(Store.Databases.Values.Select(i => i.Info()));
      if (!Guid.TryParse(path[2], out var dbId) || !Store.Databases.TryGetValue(dbId, out var db)) throw NotFound();
      if (path.Length == 4 && path[3].Equals("auth", StringComparison.OrdinalIgnoreCase) && call.Method == "PUT")
        return SignIn(call, db);
      Authorize(call, db);
      var rest = path.Skip(4).ToArray();
      switch (path.Length > 3 ? path[3].ToLowerInvariant() : "")
      {
        case "metadata": return Metadata(db, rest);
        case "entities": return Entities(call, db, rest);
        case "tables": return Tables(call, db, rest);
        case "analytics": return Analytics(call, db, rest);
        case "search" when rest.Length == 0: return Search(call, db);
        case "jobs": return Jobs(call, db, rest);
        default: throw NotFound();
      }
    }

    #region Session and sign-in

    private Record BasicUser(Call call, Database db)
    {
      var header = call.Context.Request.Headers["Authorization"];
      if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
      var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
      var user = db.User(pair[0]);
      return user != null && pair.Length == 2 && (string)user.Get("passwordhash") == pair[1] ? user : null;
    }

    private Session CookieSession(Call call)
    {
      var cookie = (call.Context.Request.Headers["Cookie"] ?? "").Split(';').Select(i => i.Trim())
        .FirstOrDefault(i => i.StartsWith("sid=", StringComparison.Ordinal));
      return cookie != null && Guid.TryParse(cookie.Substring(4), out var sid) && Store.Sessions.TryGetValue(sid, out var session) ? session : null;
    }

    private Session NewSession(Call call, Database db, Record user)
    {
      var session = new Session { Db = db, User = user };
      Store.Sessions[session.Id] = session;
      call.SetSession = session.Id.ToString();
      return session;
    }

    private JToken SessionCall(Call call)
    {
      var session = CookieSession(call);
      switch (call.Method)
      {
        case "POST":
          var user = BasicUser(call, Store.System) ?? throw new ApiError(401, "Authentication required");
          return NewSession(call, Store.System, user).Id;
        case "GET":
          if (session == null) throw new ApiError(401, "No session");
          return new JObject { ["Id"] = session.Id, ["User"] = session.User.Title, ["Database"] = session.Db.Name, ["Started"] = session.Started };
        case "DELETE":
          if (session != null) Store.Sessions.Remove(session.Id);
          return null;
        default: throw NotFound();
      }
    }

    private JToken SignIn(Call call, Database db)
    {
      var body = call.Body as JObject ?? throw new ApiError(400, "No content");
      var user = db.User((string)body.GetValue("login", StringComparison.OrdinalIgnoreCase));
      if (user == null || (string)user.Get("passwordhash") != (string)body.GetValue("passwordHash", StringComparison.OrdinalIgnoreCase))
        throw new ApiError(403, "Invalid user name or password");
      return NewSession(call, db, user).Id;
    }

    /// <summary>A valid session, or valid Basic credentials of this or the system database; else 401.</summary>
    private void Authorize(Call call, Database db)
    {
      call.Session = CookieSession(call);
      if (call.Session == null && BasicUser(call, db) is Record user)
        call.Session = new Session { Db = db, User = user };
      else if (call.Session == null && BasicUser(call, Store.System) is Record systemUser)
        call.Session = new Session { Db = Store.System, User = systemUser };
      if (call.Session == null) throw new ApiError(401, "Authentication required");
    }

    /// <summary>The signed-in user as a user of this database (the same login).</summary>
    private static Record CurrentUser(Call call, Database db)
    {
      return call.Session.Db == db ? call.Session.User : db.User((string)call.Session.User.Get("login"));
    }

    #endregion

    private static JToken Metadata(Database db, string[] rest)
    {
      switch (rest.Length == 1 ? rest[0].ToLowerInvariant() : "")
      {
        case "entities":
          return new JObject { ["Entities"] = new JArray(db.Entities.Keys.OrderBy(i => i)), ["Tables"] = new JArray("notifications") };
        case "enums":
          return new JArray(Enums.Select(e => new JObject
          {
            ["Name"] = e.Key,
            ["Values"] = new JArray(e.Value.Select((title, i) => new JObject { ["Value"] = i, ["Title"] = title }))
          }));
        default: throw NotFound();
      }
    }

    private static readonly Dictionary<string, string[]> Enums = new Dictionary<string, string[]>
    {
      ["TaskStates"] = new[] { "NotStarted", "InProgress", "Completed", "Cancelled" },
      ["DatabaseState"] = new[] { "Normal", "Creating", "Updating", "Restoring" },
      ["HystoryModeScaleKind"] = new[] { "Year", "Quarter", "Month", "Week", "Day" },
      ["JobStatus"] = new[] { "PendingRun", "Running", "WaitingResponse", "Closed" }
    };

    #region Entities

    private static JObject Item(Record record)
    {
      var props = (JObject)record.Props.DeepClone();
      props.Properties().Where(i => i.Name.Equals("passwordhash", StringComparison.OrdinalIgnoreCase)).ToList().ForEach(i => i.Remove());
      return new JObject { ["Id"] = record.Id, ["InfoName"] = record.Title, ["Properties"] = props };
    }

    private static JObject List(IEnumerable<JToken> items, bool tooMany = false)
    {
      return new JObject { ["IsTooManyItems"] = tooMany, ["Items"] = new JArray(items) };
    }

    /// <summary>skip, top and filter over records, as an ObjectList of ObjectItem.</summary>
    private static JObject ItemList(Call call, Database db, IEnumerable<Record> records)
    {
      var found = records.Where(Query.Filter(db, call.Arg("filter"))).Skip(int.Parse(call.Arg("skip") ?? "0")).ToList();
      var top = call.Arg("top") == null ? found.Count : int.Parse(call.Arg("top"));
      return List(found.Take(top).Select(Item), found.Count > top);
    }

    private static JObject QueryList(Call call, Database db, List<Record> records)
    {
      var fields = Query.Fields(db, call.Arg("fields"));
      var found = records.Where(Query.Filter(db, call.Arg("filter"))).ToList();
      if (call.Arg("KeepTreeStructure") == "1")
        found = Query.KeepTree(db, records, found);
      return List(Query.Rows(found, fields));
    }

    /// <summary>The values of a body: under "properties" or "data", in any letter case.</summary>
    private static JObject Values(JToken body)
    {
      return (body as JObject)?.Properties().Where(i => i.Name.Equals("properties", StringComparison.OrdinalIgnoreCase) || i.Name.Equals("data", StringComparison.OrdinalIgnoreCase))
        .Select(i => i.Value).OfType<JObject>().FirstOrDefault() ?? new JObject();
    }

    private static JObject ObjectId(Guid id, string url)
    {
      return new JObject { ["Id"] = id, ["Url"] = url };
    }

    private static JObject Entity(Database db, Record stored, Record record)
    {
      var item = Item(record);
      item["Code"] = stored.Code;
      item["IsNew"] = stored.IsNew;
      item["Modified"] = record.Modified;
      item["Revision"] = stored.Revision;
      item["EditingUser"] = stored.EditingUser == null ? null
        : new JObject { ["Url"] = string.Format("api/databases/{0}/entities/users/{1}", db.Id, stored.EditingUser.Id), ["Title"] = stored.EditingUser.Title };
      return item;
    }

    /// <summary>Sets the values on the record; an Estimate written as "@D12h" is kept as {Value, Kind}.</summary>
    private static void Merge(Record record, JObject values)
    {
      foreach (var prop in values.Properties())
        record.Set(prop.Name, prop.Name.Equals("estimate", StringComparison.OrdinalIgnoreCase) && Query.Duration((string)(prop.Value as JValue)) is JObject duration
          ? duration : prop.Value.DeepClone());
    }

    /// <summary>A write of a stored entity: revision, history record and, for a task, registry facts.</summary>
    private static void Written(Call call, Database db, Record record, JObject changes)
    {
      record.Revision++;
      record.History.Add(new JObject
      {
        ["Revision"] = record.Revision, ["Date"] = DateTime.Now, ["User"] = CurrentUser(call, db)?.Title, ["Changes"] = changes
      });
      if (record.Type.Equals("task", StringComparison.OrdinalIgnoreCase))
        Registry.Write(db, record, DateTime.Now);
    }

    private Record Create(Call call, Database db, string type, JObject values, bool isNew = false)
    {
      var record = db.Add(type, new JObject(), isNew);
      Merge(record, values);
      if (type.Equals("task", StringComparison.OrdinalIgnoreCase) && Query.IsNull(record.Get("owner")) && CurrentUser(call, db) is Record user)
        record.Set("Owner", user.Id);
      if (!isNew)
        Written(call, db, record, values);
      return record;
    }

    private JToken Entities(Call call, Database db, string[] rest)
    {
      if (rest.Length == 0) throw NotFound();
      var type = rest[0];
      var url = string.Format("api/databases/{0}/entities/{1}", db.Id, type);
      var all = db.Entities.TryGetValue(type, out var list) ? list : new List<Record>();
      var records = all.Where(i => !i.IsNew).ToList();
      if (rest.Length == 1 && call.Method == "GET") return ItemList(call, db, records);
      if (rest.Length == 1 && call.Method == "POST")
      {
        var created = Create(call, db, type, Values(call.Body));
        return ObjectId(created.Id, url + "/" + created.Id);
      }
      if (rest.Length == 2 && rest[1].Equals("query", StringComparison.OrdinalIgnoreCase) && call.Method == "GET")
        return QueryList(call, db, records);
      if (rest.Length == 2 && rest[1].Equals("edit", StringComparison.OrdinalIgnoreCase) && call.Method == "POST")
      {
        var created = Create(call, db, type, Values(call.Body), true);
        BeginEdit(call, db, created);
        return ObjectId(created.Id, url + "/" + created.Id + "/edit");
      }
      if (!Guid.TryParse(rest[1], out var recordId)) throw NotFound();
      var stored = all.FirstOrDefault(i => i.Id == recordId) ?? throw NotFound();
      url += "/" + stored.Id;
      rest = rest.Skip(2).ToArray();
      var edit = rest.Length > 0 && rest[0].Equals("edit", StringComparison.OrdinalIgnoreCase);
      return edit ? EditCall(call, db, stored, url + "/edit", rest.Skip(1).ToArray()) : StoredCall(call, db, stored, url, rest);
    }

    private JToken StoredCall(Call call, Database db, Record stored, string url, string[] rest)
    {
      if (rest.Length == 0)
        switch (call.Method)
        {
          case "GET": return Entity(db, stored, stored);
          case "PUT":
            var values = Values(call.Body);
            Merge(stored, values);
            Written(call, db, stored, values);
            return null;
          case "DELETE":
            db.List(stored.Type).Remove(stored);
            return null;
        }
      if (rest.Length == 1 && rest[0].Equals("history", StringComparison.OrdinalIgnoreCase) && call.Method == "GET")
        return List(stored.History);
      return ChildCall(call, db, stored, stored, url, rest);
    }

    /// <summary>Assignments, schedule items and other tables of an entity (or of its edit copy).</summary>
    private JToken ChildCall(Call call, Database db, Record stored, Record record, string url, string[] rest)
    {
      if (rest.Length == 0) throw NotFound();
      var children = record.Child(rest[0]);
      url += "/" + rest[0];
      if (rest.Length == 1 && call.Method == "GET") return ItemList(call, db, children);
      if (rest.Length == 1 && call.Method == "POST")
      {
        var child = new Record { Type = rest[0].ToLowerInvariant() };
        var values = Values(call.Body);
        Merge(child, values);
        children.Add(child);
        Changed(call, db, stored, record, values);
        return ObjectId(child.Id, url + "/" + child.Id);
      }
      if (rest.Length == 2 && call.Method == "DELETE" && Guid.TryParse(rest[1], out var childId))
      {
        if (children.RemoveAll(i => i.Id == childId) == 0) throw NotFound();
        Changed(call, db, stored, record, new JObject { ["Deleted " + rest[0]] = childId });
        return null;
      }
      throw NotFound();
    }

    /// <summary>A change of the edit copy marks it modified; a change of the stored entity is a write.</summary>
    private static void Changed(Call call, Database db, Record stored, Record record, JObject changes)
    {
      if (record == stored)
        Written(call, db, stored, changes);
      else
        record.Modified = true;
    }

    private static void BeginEdit(Call call, Database db, Record stored)
    {
      stored.Copy = stored.Clone();
      stored.EditingUser = CurrentUser(call, db);
    }

    private JToken EditCall(Call call, Database db, Record stored, string url, string[] rest)
    {
      if (rest.Length == 0 && call.Method == "POST")
      {
        BeginEdit(call, db, stored);
        return ObjectId(stored.Id, url);
      }
      var copy = stored.Copy ?? throw new ApiError(400, "The entity is not in edit mode");
      if (rest.Length == 0 && call.Method == "GET") return Entity(db, stored, copy);
      if (rest.Length == 0 && call.Method == "PUT")
      {
        Merge(copy, Values(call.Body));
        copy.Modified = true;
        return null;
      }
      if (rest.Length == 1 && call.Method == "POST" && rest[0].Equals("save", StringComparison.OrdinalIgnoreCase))
      {
        var changes = new JObject(copy.Props.Properties().Where(i => !JToken.DeepEquals(i.Value, stored.Get(i.Name))).Select(i => new JProperty(i.Name, i.Value)));
        stored.Props = copy.Props;
        stored.Children = copy.Children;
        stored.IsNew = false;
        stored.Copy = null;
        stored.EditingUser = null;
        Written(call, db, stored, changes);
        return null;
      }
      if (rest.Length == 1 && call.Method == "POST" && rest[0].Equals("cancel", StringComparison.OrdinalIgnoreCase))
      {
        stored.Copy = null;
        stored.EditingUser = null;
        if (stored.IsNew)
          db.List(stored.Type).Remove(stored);
        return null;
      }
      return ChildCall(call, db, stored, copy, url, rest);
    }

    #endregion

    private static JToken Tables(Call call, Database db, string[] rest)
    {
      if (rest.Length == 0 || !rest[0].Equals("notifications", StringComparison.OrdinalIgnoreCase)) throw NotFound();
      var user = CurrentUser(call, db);
      var rows = db.Notifications.Where(i => user != null && (Guid)i.Get("User") == user.Id).ToList();
      if (rest.Length == 1 && call.Method == "GET") return ItemList(call, db, rows);
      if (rest.Length == 2 && rest[1].Equals("query", StringComparison.OrdinalIgnoreCase) && call.Method == "GET")
        return QueryList(call, db, rows);
      if (call.Method != "PUT") throw NotFound();
      var updates = rest.Length == 2 ? new JArray(new JObject { ["Id"] = rest[1], ["Properties"] = Values(call.Body) })
        : rest.Length == 1 ? call.Body as JArray ?? throw new ApiError(400, "An array of rows is expected") : throw NotFound();
      foreach (var update in updates.OfType<JObject>())
      {
        var id = update.GetValue("Id", StringComparison.OrdinalIgnoreCase);
        var row = rows.FirstOrDefault(i => i.Id.ToString() == (string)id) ?? throw NotFound();
        Merge(row, Values(update));
      }
      return null;
    }

    /// <summary>
    /// The registry cube: facts up to a date (settings=nm;ChangingDate;date) or in a period, grouped
    /// by the period of a scale too (settings=dm;ChangingDate;scale;from;to).
    /// </summary>
    private static JToken Analytics(Call call, Database db, string[] rest)
    {
      if (rest.Length != 2 || !rest[0].Equals("olapcubes", StringComparison.OrdinalIgnoreCase)
          || !rest[1].Equals("Facts_TaskWorkTurnoverRegistry", StringComparison.OrdinalIgnoreCase) || call.Method != "GET")
        throw NotFound();
      var fields = Query.Fields(db, call.Arg("fields"));
      IEnumerable<Record> facts = db.Facts;
      var settings = call.Arg("settings")?.Split(';');
      if (settings != null)
      {
        var mode = settings[0].ToLowerInvariant();
        if (settings.Length < 3 || mode == "nm" && settings.Length != 3 || mode == "dm" && settings.Length != 5 || mode != "nm" && mode != "dm")
          throw new ApiError(400, "Invalid settings: " + call.Arg("settings"));
        var date = settings[1];
        DateTime Bound(string text) => Query.ParseDate(text) ?? throw new ApiError(400, "Invalid date: " + text);
        if (mode == "nm")
        {
          var last = Bound(settings[2]);
          facts = facts.Where(i => Query.Date(i.Get(date)) <= last);
        }
        else
        {
          var scale = settings[2];
          DateTime from = Bound(settings[3]), to = Bound(settings[4]);
          Query.PeriodStart(from, scale); // an unknown scale is refused before any fact is read
          facts = facts.Where(i => Query.Date(i.Get(date)) is DateTime d && d >= from && d <= to);
          fields.Insert(0, new Query.Field { Key = date, Sort = "asc", Value = r => Query.PeriodStart(Query.Date(r.Get(date)).Value, scale).ToString("yyyy-MM-dd") });
        }
      }
      return List(Query.Rows(facts, fields));
    }

    private static JToken Search(Call call, Database db)
    {
      var text = call.Arg("query");
      if (string.IsNullOrEmpty(text)) throw new ApiError(400, "No query");
      var items = db.All.Concat(db.Notifications).SelectMany(record => record.Props.Properties()
        .Where(i => !i.Name.Equals("passwordhash", StringComparison.OrdinalIgnoreCase) && i.Value.Type == JTokenType.String
                    && ((string)i.Value).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
        .Select(i => new JObject { ["Type"] = record.Type, ["Id"] = record.Id, ["Title"] = record.Title, ["Property"] = i.Name, ["Value"] = i.Value }));
      return List(items);
    }

    private JToken Jobs(Call call, Database db, string[] rest)
    {
      if (rest.Length == 1 && rest[0].Equals("duplicateentities", StringComparison.OrdinalIgnoreCase) && call.Method == "POST")
      {
        var job = new Job(Store);
        db.Jobs[job.Id] = job;
        var state = job.State();
        job.StartDuplicate(db, call.Body as JObject ?? new JObject(), created => Written(call, db, created, created.Props));
        return state;
      }
      if (rest.Length != 1 || !Guid.TryParse(rest[0], out var id) || !db.Jobs.TryGetValue(id, out var found)) throw NotFound();
      if (call.Method == "PUT")
        found.Answer((int?)(call.Body as JObject)?.GetValue("answer", StringComparison.OrdinalIgnoreCase) ?? -1);
      else if (call.Method != "GET")
        throw NotFound();
      return found.State();
    }
  }
}
