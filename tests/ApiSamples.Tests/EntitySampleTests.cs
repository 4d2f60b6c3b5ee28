/*
 * Runs the metadata, entity, query and full text search samples against the Demo database and
 * checks their logs. The checks use names and values the store seeds, such as the admin and
 * manager users, the three admin tasks and the notifications. Rows pulls the Items of the last
 * ObjectList answer out of a log as compact JSON strings, and EditModeTests uses it as well.
 */
using System;
using System.Linq;
using Xunit;

namespace ApiSamples.Tests
{
  public class EntitySampleTests
  {
    [Fact]
    public void MetadataButtonsWorkOnceASessionIsOpen()
    {
      Ui.Run(() =>
      {
        var ui = new Ui().SignIn();
        ui.Sample("How to connect, authenticate and disconnect", "Open a new session");
        // ui.Logs keeps growing across Sample calls, so this call's two samples are Logs[1] and
        // Logs[2].
        ui.DemoDatabase().Sample("How to get metadata", "Get the list of entities' names", "Get the list of all enums and their details");
        Assert.Empty(ui.Messages);
        Assert.Contains("\"task\"", ui.Logs[1]);
        Assert.Contains("/metadata/enums?all=1", ui.Logs[2]);
        Assert.Contains("\"Title\": \"Completed\"", ui.Logs[2]);
      });
    }

    [Fact]
    public void GetsAllUsersAPageAndTheUsersFilteredByLogin()
    {
      Ui.Run(() =>
      {
        var ui = new Ui().DemoDatabase();
        // admin is seeded before manager, so skipping one user and taking one leaves only manager.
        ui.Sample("How to get entities data", "Get all users", "Get users (skip=1, top=1)", "Get users (filtered by name)");
        Assert.Empty(ui.Messages);
        Assert.Contains("\"InfoName\": \"admin\"", ui.Logs[0]);
        Assert.Contains("\"InfoName\": \"manager\"", ui.Logs[0]);
        Assert.DoesNotContain("passwordhash", ui.Logs[0]);
        Assert.Contains("\"InfoName\": \"manager\"", ui.Logs[1]);
        Assert.DoesNotContain("\"InfoName\": \"admin\"", ui.Logs[1]);
        Assert.Contains("\"InfoName\": \"admin\"", ui.Logs[2]);
        Assert.DoesNotContain("\"InfoName\": \"manager\"", ui.Logs[2]);
      });
    }

    [Fact]
    public void CreatesEditsAndDeletesATaskWithSingleRequests()
    {
      Ui.Run(() =>
      {
        var ui = new Ui().DemoDatabase();
        var tasks = Ui.Db("Demo").List("task");
        var count = tasks.Count;
        // The delegates check the last task between clicks: exactly one assignment after adding
        // one, and a Definition of Type 3 after setting the recurrency.
        ui.Sample("How to create, null, edit and delete entity within a single request",
          "Create a new task", "Get the details of the task", "Edit multiple properties of the task",
          "Add task assignment", (Action<Forms.Form_BaseDemo>)(f => Assert.Single(tasks.Last().Child("assignments"))),
          "Delete task assignment", "Get all hystory logs of the task", "Set task estimate", "Set task reminders",
          "Set task recurrency", (Action<Forms.Form_BaseDemo>)(f => Assert.Equal(3, (int)tasks.Last().Get("Definition")["Type"])),
          "Delete the task");
        Assert.Empty(ui.Messages);
        Assert.Contains("\"Name\": \"This task is created via API\"", ui.Logs[1]);
        Assert.Contains("\"IsNew\": false", ui.Logs[1]);
        Assert.Contains("\"Owner\": \"" + Ui.Db("Demo").User("admin").Id, ui.Logs[1]);
        Assert.Contains("/assignments", ui.Logs[3]);
        // Logs[5] is the history sample, the sixth name. By then the task must be at revision 3
        // and list the deleted assignment.
        Assert.Contains("\"Revision\": 3", ui.Logs[5]);
        Assert.Contains("\"Deleted assignments\"", ui.Logs[5]);
        // The estimate log is split at the "Set estimate as object" marker. The part before it
        // must show 12 hours and the part after it 3 days.
        var estimates = ui.Logs[6].Split(new[] { "Set estimate as object" }, StringSplitOptions.None);
        Assert.Matches("\"Value\": 12,\\s+\"Kind\": \"h\"", estimates[0]);
        Assert.Matches("\"Value\": 3,\\s+\"Kind\": \"d\"", estimates[1]);
        // The task created at the start is deleted at the end, so the count is back where it
        // started.
        Assert.Equal(count, tasks.Count);
      });
    }

    [Fact]
    public void QueriesGroupTheUsersKeepTheTaskTreeAndFilterByDurationAndRelativeDate()
    {
      Ui.Run(() =>
      {
        var ui = new Ui().DemoDatabase();
        ui.Sample("How to get data with selected fields",
          "Get the number of users grouped and sorted by folders and cities",
          "Get the list of filtered tasks preserving the tree structure",
          "Get the list of tasks filtered by duration", "Get the list of tasks filtered by relative date");
        Assert.Empty(ui.Messages);
        var groups = Rows(ui.Logs[0]);
        // Each folder and city group counts one user, and a user with no folder gives a group with
        // a null fldr.
        Assert.Contains("{\"cnt\":1,\"city\":\"City 1\",\"fldr\":\"folder1\"}", groups);
        Assert.Contains("{\"cnt\":1,\"city\":\"City 2\",\"fldr\":\"folder2\"}", groups);
        Assert.Contains("{\"cnt\":1,\"city\":\"City 1\",\"fldr\":null}", groups);
        // OrderBy is stable and puts false before true, so the list is unchanged only if no City 1
        // row comes after a City 2 row.
        Assert.Equal(groups.OrderBy(i => i.Contains("City 2")), groups);
        // Exactly the chain the filter keeps, each parent before its child.
        Assert.Equal(new[]
        {
          "{\"name\":\"Phase 1\",\"parent\":null}", "{\"name\":\"Phase 11\",\"parent\":\"Phase 1\"}",
          "{\"name\":\"Task 111\",\"parent\":\"Phase 11\"}"
        }, Rows(ui.Logs[1]));
        // Of the seeded tasks, "Fix the login page" (estimate 30 minutes) passes the duration
        // filter and "Review the user guide" (2 days) does not.
        Assert.Contains("\"name\": \"Fix the login page\"", ui.Logs[2]);
        Assert.DoesNotContain("\"name\": \"Review the user guide\"", ui.Logs[2]);
        // The relative date filter must give exactly one row, the seeded task due two hours ago.
        // Replace turns its compact "name":"…" into the spaced form searched for.
        Assert.Contains("\"name\": \"Prepare the release plan\"", Assert.Single(Rows(ui.Logs[3]), i => true).Replace(":", ": "));
      });
    }

    [Fact]
    public void FullTextSearchFindsTheUserAndTheNotificationNamingAdmin()
    {
      Ui.Run(() =>
      {
        var ui = new Ui().DemoDatabase();
        ui.Sample("How to make full text search query", "Full text search query example");
        Assert.Empty(ui.Messages);
        // Searching "admin" must find the admin user by its login and the seeded notification text
        // naming admin.
        Assert.Contains("search?query=admin", ui.Logs[0]);
        Assert.Contains("\"Property\": \"login\"", ui.Logs[0]);
        Assert.Contains("\"Value\": \"Comment added by admin\"", ui.Logs[0]);
      });
    }

    /// <summary>The items of the last ObjectList answer in a log, each as compact JSON.</summary>
    public static string[] Rows(string log)
    {
      // Takes the text after the last spoilcontent2 block up to its closing pre tag, parses it as
      // a JSON object and returns each of its Items as compact JSON.
      const string pre = "<pre class=\"spoilcontent2\">";
      var content = log.Substring(log.LastIndexOf(pre) + pre.Length);
      content = content.Substring(0, content.IndexOf("</pre>"));
      return Newtonsoft.Json.Linq.JObject.Parse(content)["Items"].Select(i => i.ToString(Newtonsoft.Json.Formatting.None)).ToArray();
    }
  }
}
