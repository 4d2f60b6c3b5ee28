// Part of the stand-in of the REST API server (see Program.cs): the in-memory store and its seed.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
  /// <summary>An entity, a table row or a registry fact: an id and case-insensitive properties.</summary>
  public class Record
  {
    public Guid Id = Guid.NewGuid();
    public string Type;
    public string Code;
    public long Revision;
    public bool IsNew, Modified;
    public JObject Props = new JObject();
    public Dictionary<string, List<Record>> Children = new Dictionary<string, List<Record>>(StringComparer.OrdinalIgnoreCase);
    public List<JObject> History = new List<JObject>();
    /// <summary>The edit copy while the record is in edit mode, and who edits it.</summary>
    public Record Copy;
    public Record EditingUser;

    public JToken Get(string name)
    {
      return Props.GetValue(name, StringComparison.OrdinalIgnoreCase);
    }

    public void Set(string name, JToken value)
    {
      var prop = Props.Properties().FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
      if (prop != null)
        prop.Value = value ?? JValue.CreateNull();
      else
        Props[name] = value;
    }

    public List<Record> Child(string name)
    {
      if (!Children.TryGetValue(name, out var list))
        Children[name] = list = new List<Record>();
      return list;
    }

    /// <summary>Name, else login; the text an entity is shown by.</summary>
    public string Title => (string)(Get("name") ?? Get("login") ?? Get("text"));

    public Record Clone()
    {
      var copy = new Record { Id = Id, Type = Type, Code = Code, Revision = Revision, IsNew = IsNew, Props = (JObject)Props.DeepClone() };
      foreach (var pair in Children)
        copy.Children[pair.Key] = pair.Value.Select(i => i.Clone()).ToList();
      return copy;
    }
  }

  public class Database
  {
    public Guid Id = Guid.NewGuid();
    public string Name, Version = "1.0";
    public int SolutionMask = 1, State, CustomizationRevision;
    public bool Blocked, Customized;
    public Dictionary<string, List<Record>> Entities = new Dictionary<string, List<Record>>(StringComparer.OrdinalIgnoreCase);
    public List<Record> Notifications = new List<Record>();
    public List<Record> Facts = new List<Record>();
    public Dictionary<Guid, Job> Jobs = new Dictionary<Guid, Job>();
    private int code;

    public List<Record> List(string type)
    {
      if (!Entities.TryGetValue(type, out var list))
        Entities[type] = list = new List<Record>();
      return list;
    }

    /// <summary>The saved entities of every type; a task still new in edit mode is left out.</summary>
    public IEnumerable<Record> All => Entities.Values.SelectMany(i => i).Where(i => !i.IsNew);

    public Record Find(Guid id)
    {
      return Entities.Values.SelectMany(i => i).FirstOrDefault(i => i.Id == id);
    }

    public Record Find(JToken reference)
    {
      return Guid.TryParse((string)reference, out var id) ? Find(id) : null;
    }

    public Record User(string login)
    {
      return List("users").FirstOrDefault(i => string.Equals((string)i.Get("login"), login, StringComparison.OrdinalIgnoreCase));
    }

    public Record Add(string type, JObject props, bool isNew = false)
    {
      var record = new Record { Type = type, Code = string.Format("{0}-{1}", type.ToUpperInvariant(), ++code), IsNew = isNew };
      foreach (var prop in props.Properties())
        record.Set(prop.Name, prop.Value.DeepClone());
      List(type).Add(record);
      return record;
    }

    public JObject Info()
    {
      return new JObject
      {
        ["Id"] = Id, ["Name"] = Name, ["Version"] = Version, ["SolutionMask"] = SolutionMask, ["State"] = State,
        ["Blocked"] = Blocked, ["Customized"] = Customized, ["CustomizationRevision"] = CustomizationRevision
      };
    }
  }

  public class Session
  {
    public Guid Id = Guid.NewGuid();
    public Database Db;
    public Record User;
    public DateTime Started = DateTime.Now;
  }

  public class Store
  {
    public static readonly Guid SystemId = new Guid("00000000-0000-0000-0000-000000000001");
    public readonly Dictionary<Guid, Database> Databases = new Dictionary<Guid, Database>();
    public readonly Dictionary<Guid, Session> Sessions = new Dictionary<Guid, Session>();

    public Store()
    {
      var system = new Database { Id = SystemId, Name = "System" };
      var demo = new Database { Name = "Demo" };
      var archive = new Database { Name = "Archive", Version = "0.9", State = 2, Blocked = true, Customized = true, CustomizationRevision = 3 };
      foreach (var db in new[] { system, demo, archive })
      {
        Databases[db.Id] = db;
        db.Add("users", new JObject { ["login"] = "admin", ["passwordhash"] = "admin" });
      }
      SeedDemo(demo);
    }

    public Database System => Databases[SystemId];

    /// <summary>Tasks of admin whose registry facts lie 2 to 4 weeks back, and new notifications.</summary>
    private static void SeedDemo(Database db)
    {
      var admin = db.User("admin");
      db.Add("users", new JObject { ["login"] = "manager", ["passwordhash"] = "manager", ["City"] = "City 1" });
      var now = DateTime.Now;
      var seed = new[]
      {
        Tuple.Create("Prepare the release plan", 4, "h", "Tasks.TaskStates.InProgress", now.AddHours(-2)),
        Tuple.Create("Review the user guide", 2, "d", "Tasks.TaskStates.NotStarted", now.AddDays(3)),
        Tuple.Create("Fix the login page", 30, "m", "Tasks.TaskStates.Completed", now.AddDays(-5))
      };
      var weeks = 4;
      foreach (var item in seed)
      {
        var task = db.Add("task", new JObject
        {
          ["Name"] = item.Item1, ["Owner"] = admin.Id, ["TaskState"] = item.Item4, ["DueDate"] = item.Item5,
          ["Estimate"] = new JObject { ["Value"] = item.Item2, ["Kind"] = item.Item3 }
        });
        task.Revision = 1;
        Registry.Write(db, task, now.Date.AddDays(-7 * weeks--));
      }
      foreach (var text in new[] { "Task 'Prepare the release plan' is due", "You were assigned to 'Review the user guide'", "Comment added by admin" })
        db.Notifications.Add(new Record
        {
          Type = "notifications",
          Props = new JObject { ["User"] = admin.Id, ["Text"] = text, ["Date"] = now.AddHours(-1), ["New"] = 1, ["Read"] = 0 }
        });
    }
  }
}
