/*
 * Runs the job samples through Ui. Ui works on one UI thread, answers the windows that come up in
 * the order their answers were queued, and records the sample's HTML log after each button click.
 * Choose queues the answer for the next MessageBoxEx. It can pass the box's question text to a
 * callback, then clicks the button with the given text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ApiSamples.Data.Jobs;
using ApiSamples.Forms;
using Xunit;

namespace ApiSamples.Tests
{
  public class JobTests
  {
    /// <summary>
    /// Answers are used in the order they are queued, so Choose(Choose(ui, "Yes"), "No") answers
    /// the first MessageBoxEx with Yes and the second with No. Single throws if no button, or more
    /// than one, has that text.
    /// </summary>
    private static Ui Choose(Ui ui, string button, Action<string> question = null)
    {
      return ui.Answer<MessageBoxEx>(f =>
      {
        question?.Invoke(Ui.Control<Label>(f, "labelText").Text);
        Ui.Descendants(f).OfType<Button>().Single(i => i.Text == button).PerformClick();
      });
    }

    [Fact]
    public void DuplicatesTasksWithProgressThenAsksBeforeDuplicatingAgain()
    {
      Ui.Run(() =>
      {
        Func<int> copies = () => Ui.Db("Demo").List("task").Count(i => (i.Title ?? "").StartsWith("Duplicated task "));
        var counts = new int[3];
        string question = null;
        // The queue is: pick Demo, sign in, answer Yes to the first duplicate question and capture
        // its text, then answer No to the second.
        var ui = Choose(Choose(new Ui().DemoDatabase(), "Yes", q => question = q), "No");
        ui.Sample("How to manage jobs", "Duplicate tasks", (Action<Form_BaseDemo>)(f => counts[0] = copies()),
          "Duplicate tasks", (Action<Form_BaseDemo>)(f => counts[1] = copies()),
          "Duplicate tasks", (Action<Form_BaseDemo>)(f => counts[2] = copies()));
        Assert.Empty(ui.Messages);
        // The first click makes 20 copies without asking. The second finds 20, asks, gets Yes and
        // ends with 40. The third finds 40, asks, gets No and stays at 40.
        Assert.Equal(new[] { 20, 40, 40 }, counts);
        Assert.Contains("Progress: '", ui.Logs[0]);
        Assert.Contains("Duplicated task 40", ui.Logs[1]);
        Assert.Equal("20 entities named 'Duplicated task ...' already exist. Duplicate again?", question);
        // The third click's log shows the question sent as a JobRequest about 40 entities, and it
        // has no progress line because no duplication ran.
        Assert.Contains("<b>JobRequest:</b> 40 entities named 'Duplicated task ...' already exist. Duplicate again? ('Yes', 'No'; OK:0; Cancel:1; Question)", ui.Logs[2]);
        Assert.Contains("\"Status\": 3", ui.Logs[2]);
        Assert.DoesNotContain("Progress:", ui.Logs[2]);
      });
    }

    [Fact]
    public void MessageBoxExGivesTheClickedButtonOrMinusOneOnEscape()
    {
      Ui.Run(() =>
      {
        var results = new int[2];
        // The first box is answered by clicking Later, which is index 1 of Yes, Later, No. The
        // second is answered by calling the protected OnKeyDown with Escape through reflection, so
        // no button is clicked and -1 is expected.
        var ui = Choose(new Ui(), "Later").Answer<MessageBoxEx>(f =>
          typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { new KeyEventArgs(Keys.Escape) }));
        using (var host = new StartForm())
        {
          host.Show();
          ui.Drive(() =>
          {
            results[0] = MessageBoxEx.ShowMessage("Go on?", new[] { "Yes", "Later", "No" }, 0, 2, MessageBoxSymbol.Question);
            results[1] = MessageBoxEx.ShowMessage("Go on?", new[] { "Yes", "No" }, 0, -1, MessageBoxSymbol.None);
          });
        }
        Assert.Equal(new[] { 1, -1 }, results);
      });
    }
  }
}
