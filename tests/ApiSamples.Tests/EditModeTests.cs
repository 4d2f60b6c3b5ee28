/*
 * Checks the sample that builds and edits a task over several requests. The first test creates a
 * task left in edit mode, edits its properties and tables, then compares the original and edited
 * data. It then saves, begins a new edit, cancels it and deletes the task. The second test checks
 * that cancelling a task that was never saved removes it from the Demo task list. The delegates
 * placed between sample names run between clicks and take no log index, so Logs[5] is the second
 * "Get original task data".
 */
using System;
using System.Linq;
using ApiSamples.Forms;
using Xunit;

namespace ApiSamples.Tests
{
  public class EditModeTests
  {
    private const string Title = "How to create and edit entity within multiple requests";

    [Fact]
    public void EditsANewTaskInEditModeSavesItAndThenCancelsAndDeletesIt()
    {
      Ui.Run(() =>
      {
        var tasks = Ui.Db("Demo").List("task");
        Guid id = Guid.Empty;
        var ui = new Ui().DemoDatabase();
        // The new task is the last one in the Demo task list, so its id is captured right after
        // creation.
        ui.Sample(Title, "Create a new task and leave it in edit mode",
          (Action<Form_BaseDemo>)(f => id = tasks.Last().Id),
          "Edit task properties and tables", "Get original task data", "Get edited task data", "Save edited task",
          "Get original task data", "Begin edit saved task", "Cancel changes made in edited task",
          (Action<Form_BaseDemo>)(f => Assert.Contains(tasks, i => i.Id == id)), "Delete task");

        Assert.Empty(ui.Messages);
        Assert.Contains("/entities/task/" + id + "/edit", ui.Logs[0]);
        Assert.Contains("/edit/ScheduleItems", ui.Logs[1]);
        var before = ui.Logs[2];
        // Before saving, the original data still show a new task owned by admin, without the
        // edited name.
        Assert.Contains("\"IsNew\": true", before);
        Assert.Contains("\"Title\": \"admin\"", before);
        Assert.DoesNotContain("Name of the edited task", before);
        var edited = ui.Logs[3];
        Assert.Contains("\"Name\": \"Name of the edited task\"", edited);
        Assert.Contains("\"Modified\": true", edited);
        // The edited copy holds two assignments and one schedule item row, but the original holds
        // no assignments yet.
        Assert.Equal(2, Assignments(edited).Length);
        Assert.Contains("'reminder before start' set via API", Assert.Single(EntitySampleTests.Rows(edited)));
        Assert.Empty(Assignments(before));
        var after = ui.Logs[5];
        Assert.Contains("\"IsNew\": false", after);
        Assert.Contains("\"EditingUser\": null", after);
        Assert.Contains("\"Name\": \"Name of the edited task\"", after);
        // After saving, the original data carry the same assignment and schedule item rows as the
        // edited copy.
        Assert.Equal(Assignments(edited), Assignments(after));
        Assert.Equal(EntitySampleTests.Rows(edited), EntitySampleTests.Rows(after));
        Assert.DoesNotContain(tasks, i => i.Id == id);
      });
    }

    /// <summary>
    /// Cuts the log at the "Get task schedule items data" marker, so Rows finds the last list
    /// before it, the assignments. If the marker is missing, IndexOf gives -1 and Substring throws.
    /// </summary>
    private static string[] Assignments(string log)
    {
      return EntitySampleTests.Rows(log.Substring(0, log.IndexOf("Get task schedule items data")));
    }

    [Fact]
    public void CancelOnANeverSavedTaskRemovesIt()
    {
      Ui.Run(() =>
      {
        var tasks = Ui.Db("Demo").List("task");
        var count = tasks.Count;
        var ui = new Ui().DemoDatabase();
        ui.Sample(Title, "Create a new task and leave it in edit mode", "Cancel changes made in edited task",
          (Action<Form_BaseDemo>)(f => Assert.Equal(count, tasks.Count)), "Create a new task and leave it in edit mode");
        Assert.Empty(ui.Messages);
        Assert.Equal(count + 1, tasks.Count);
      });
    }
  }
}
