using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ApiSamples.Forms;
using ApiSamples.Properties;
using ApiSamples.Tools;
using ApiServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApiSamples.Tests
{
  /// <summary>
  /// Drives the program's windows as a user would, on one UI thread, against the stand-in server
  /// started in this process: dialogs are answered in the order they come, message boxes are
  /// noted and closed, and the buttons of a sample are clicked one by one once they are enabled.
  /// </summary>
  public class Ui
  {
    private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    public static readonly Server Server = StartServer();

    private static Server StartServer()
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var prefix = string.Format("http://localhost:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
      probe.Stop();
      var server = new Server(prefix);
      server.Start();
      Settings.Default.BaseAddress = prefix;
      var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      return server;
    }

    /// <summary>Runs the action on the UI thread, with no session cookie left from another test.</summary>
    public static void Run(Action action)
    {
      Exception error = null;
      var done = new ManualResetEventSlim();
      work.Add(() =>
      {
        try
        {
          RequestBuilder.ResetCookies();
          RequestBuilder.AuthenticateInfoHandler = null;
          action();
        }
        catch (Exception e) { error = e; }
        finally { done.Set(); }
      });
      Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the UI thread did not finish");
      if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    public static Database Db(string name)
    {
      return Server.Store.Databases.Values.Single(i => i.Name == name);
    }

    private readonly Queue<Tuple<Type, Action<Form>>> answers = new Queue<Tuple<Type, Action<Form>>>();
    private readonly HashSet<Form> answered = new HashSet<Form>();
    /// <summary>The text of each message box that came up.</summary>
    public readonly List<string> Messages = new List<string>();
    /// <summary>The sample's HTML log after each click.</summary>
    public readonly List<string> Logs = new List<string>();

    public Ui Answer<T>(Action<T> answer) where T : Form
    {
      answers.Enqueue(Tuple.Create(typeof(T), (Action<Form>)(f => answer((T)f))));
      return this;
    }

    public static T Control<T>(Form form, string name) where T : Control
    {
      return (T)form.Controls.Find(name, true).Single();
    }

    public Ui SignIn(string user = "admin", string password = "admin")
    {
      return Answer<AuthForm>(f =>
      {
        Control<TextBox>(f, "textBox_User").Text = user;
        Control<TextBox>(f, "textBox_Password").Text = password;
        Control<Button>(f, "button_OK").PerformClick();
      });
    }

    public Ui CancelSignIn()
    {
      return Answer<AuthForm>(f => Control<Button>(f, "button_Cancel").PerformClick());
    }

    public Ui Database(string name = "Demo")
    {
      return Answer<SelectDatabaseForm>(f =>
      {
        var list = Control<ListBox>(f, "listBox1");
        list.SelectedItem = list.Items.Cast<object>().Single(i => i.ToString().StartsWith(name + "("));
        f.DialogResult = DialogResult.OK;
      });
    }

    /// <summary>Opens the sample, signed in to the demo database where it asks for it.</summary>
    public Ui DemoDatabase()
    {
      return Database().SignIn();
    }

    /// <summary>Opens the sample from the Contents window, as a user would, and runs the steps in it.</summary>
    public Form_BaseDemo Sample(string title, params object[] steps)
    {
      using (var start = new StartForm())
      {
        start.Show();
        Application.DoEvents();
        return Drive(() => start.Controls.OfType<Button>().Single(i => i.Text == title).PerformClick(), steps);
      }
    }

    /// <summary>
    /// Runs open, which returns once the window it opens is closed, and meanwhile each step once the
    /// window is idle: a string clicks the button with that text (once it is enabled), an action gets
    /// the sample. Closes the sample at the end and gives it back.
    /// </summary>
    public Form_BaseDemo Drive(Action open, params object[] steps)
    {
      Form_BaseDemo sample = null;
      Exception error = null;
      var queue = new Queue<object>(steps);
      var waited = 0;
      // Mono fires no tick of a timer while its own tick runs, so dialogs that a click opens are
      // answered by a second timer.
      using (var clicks = new System.Windows.Forms.Timer { Interval = 20 })
      using (var dialogs = new System.Windows.Forms.Timer { Interval = 20 })
      {
        dialogs.Tick += (o, e) => AnswerDialogs();
        clicks.Tick += (o, e) =>
        {
          try
          {
            if ((sample = sample ?? Application.OpenForms.OfType<Form_BaseDemo>().FirstOrDefault(i => i.Visible)) == null)
              return;
            if (queue.Count == 0)
              sample.Close();
            else if (Step(sample, queue.Peek()))
            {
              queue.Dequeue();
              waited = 0;
            }
            else
              Assert.True(++waited < 250, "never enabled: " + queue.Peek());
          }
          catch (Exception ex)
          {
            error = error ?? ex;
            queue.Clear();
          }
        };
        clicks.Start();
        dialogs.Start();
        open();
      }
      if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
      Assert.Empty(answers);
      return sample;
    }

    private bool Step(Form_BaseDemo sample, object step)
    {
      if (step is Action<Form_BaseDemo> action)
      {
        action(sample);
        return true;
      }
      var button = Descendants(sample).OfType<Button>().FirstOrDefault(i => i.Text == (string)step)
        ?? throw new InvalidOperationException("no button " + step);
      if (!button.Enabled) return false;
      button.PerformClick();
      Logs.Add(sample.HtmlBuilder.ToString());
      return true;
    }

    public static IEnumerable<Control> Descendants(Control control)
    {
      return control.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(Descendants(i)));
    }

    /// <summary>Answers the dialog that came up with the next answer, or notes a message box and closes it.</summary>
    private void AnswerDialogs()
    {
      foreach (var form in Application.OpenForms.Cast<Form>().ToList())
      {
        if (!form.Visible || form is StartForm || form is Form_BaseDemo || form is WaitForm || !answered.Add(form))
          continue;
        if (answers.Count > 0 && answers.Peek().Item1 == form.GetType())
          answers.Dequeue().Item2(form);
        else
        {
          Messages.Add(MessageText(form));
          form.DialogResult = DialogResult.Cancel;
        }
      }
    }

    private static string MessageText(Form form)
    {
      var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      return field != null ? (string)field.GetValue(form) : form.GetType().Name + ": " + form.Text;
    }
  }
}
