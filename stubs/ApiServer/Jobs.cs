// Part of the stand-in of the REST API server (see Program.cs): the duplicate-entities job.
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
  /// <summary>A job on a background thread; its state is read and answered under the store's lock.</summary>
  public class Job
  {
    private const int PendingRun = 0, Running = 1, WaitingResponse = 2, Closed = 3;
    public readonly Guid Id = Guid.NewGuid();
    private readonly object store;
    private volatile int status = PendingRun;
    private JObject progress, request;
    private Exception exception;
    private int? answer;

    public Job(object store)
    {
      this.store = store;
    }

    public JObject State()
    {
      return new JObject
      {
        ["JobId"] = Id, ["Status"] = status, ["Progress"] = progress, ["Request"] = request,
        ["Exception"] = exception == null ? null : JObject.FromObject(exception)
      };
    }

    /// <summary>Answers the job's question: the cancel button or -1 ends the job, another goes on.</summary>
    public void Answer(int value)
    {
      if (request == null) throw new ApiError(400, "The job asks nothing");
      answer = value;
      status = value < 0 || value == (int)request["CancelButtonIndex"] ? Closed : Running;
      request = null;
    }

    /// <summary>
    /// Copies the listed properties of each entity into a new one named "&lt;nameTemplate&gt; &lt;n&gt;",
    /// asking first whether to go on when entities so named already exist.
    /// </summary>
    public void StartDuplicate(Database db, JObject body, Action<Record> created)
    {
      var type = (string)body["entityType"];
      var template = (string)body["nameTemplate"];
      var properties = body["properties"]?.Select(i => (string)i).ToArray() ?? new string[0];
      var ids = body["entityMemberIds"]?.Select(i => (string)i).ToArray() ?? new string[0];
      new Thread(() =>
      {
        try
        {
          Record[] sources;
          int existing;
          lock (store)
          {
            if (type == null || !db.Entities.ContainsKey(type))
              throw new ArgumentException("Unknown entity type: " + type, "entityType");
            sources = ids.Select(id => db.Find(new JValue(id)) ?? throw new ArgumentException("Unknown entity id: " + id, "entityMemberIds")).ToArray();
            existing = db.List(type).Count(i => (i.Title ?? "").StartsWith(template + " ", StringComparison.OrdinalIgnoreCase));
            status = existing == 0 ? Running : WaitingResponse;
            if (existing > 0)
              request = new JObject
              {
                ["Message"] = string.Format("{0} entities named '{1} ...' already exist. Duplicate again?", existing, template),
                ["Buttons"] = new JArray("Yes", "No"), ["DefaulButtonIndex"] = 0, ["CancelButtonIndex"] = 1, ["Icon"] = 6
              };
          }
          while (status == WaitingResponse)
            Thread.Sleep(20);
          for (var i = 0; i < sources.Length && status == Running; i++)
          {
            lock (store)
            {
              var copy = new JObject();
              foreach (var name in properties)
                if (sources[i].Get(name) is JToken value)
                  copy[name] = value.DeepClone();
              copy["name"] = string.Format("{0} {1}", template, existing + i + 1);
              created(db.Add(type, copy));
              progress = new JObject { ["Message"] = string.Format("'{0}' created", copy["name"]), ["Percent"] = 100.0 * (i + 1) / sources.Length };
            }
            Thread.Sleep(60);
          }
        }
        catch (Exception e)
        {
          exception = e;
        }
        lock (store)
        {
          request = null;
          status = Closed;
        }
      }) { IsBackground = true }.Start();
    }
  }
}
