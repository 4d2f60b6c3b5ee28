/*
 * Drives the connection samples through the Ui helper and checks what they log and show. The happy
 * path opens a session, reads its details, the database list, the entity names and the enums, then
 * closes it. The other tests cover a cancelled database choice, a wrong password, a cancelled
 * sign-in, how RequestBuilder treats listed and unlisted error codes, and the database choice
 * dialog. ui.Messages must stay empty unless an error is expected. ui.Logs is read by the position
 * of each sample name in the Sample call.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ApiSamples.Data;
using ApiSamples.Forms;
using ApiSamples.Tools;
using Xunit;

namespace ApiSamples.Tests
{
  public class ConDiscTests
  {
    private const string Title = "How to connect, authenticate and disconnect";

    [Fact]
    public void OpensASessionReadsDetailsDatabasesAndMetadataThenClosesIt()
    {
      Ui.Run(() =>
      {
        // Set by the delegate run right after "Open a new session". Substring(4) drops the "sid="
        // prefix of the cookie, the prefix the wrong-password test checks for.
        var sid = Guid.Empty;
        var ui = new Ui().SignIn().Database();
        ui.Sample(Title, "Open a new session",
          (Action<Form_BaseDemo>)(f => sid = Guid.Parse(RequestBuilder.Cookies.Substring(4))),
          "Get the details of the given session", "Get the list of all databases",
          "Get the list of entities' names", "Get the list of all enums and their details", "Close the given session");

        Assert.Empty(ui.Messages);
        // The first log belongs to "Open a new session" and must show a POST request and the new
        // session id in quotes.
        Assert.Contains("<span class=\"urlm POST\">POST</span>", ui.Logs[0]);
        Assert.Contains("\"" + sid + "\"", ui.Logs[0]);
        Assert.Contains("\"User\": \"admin\"", ui.Logs[1]);
        // Archive must be listed. The store gives it version 0.9, state 2, Blocked and Customized.
        Assert.Contains("\"Name\": \"Archive\"", ui.Logs[2]);
        Assert.Contains("\"notifications\"", ui.Logs[3]);
        Assert.Contains("/metadata/enums?all", ui.Logs[4]);
        Assert.Contains("\"Title\": \"InProgress\"", ui.Logs[4]);
        Assert.Contains("Response: 200", ui.Logs[5]);
        // Closing the session must remove it from the store and leave RequestBuilder without a
        // cookie.
        Assert.False(Ui.Server.Store.Sessions.ContainsKey(sid));
        Assert.Equal("", RequestBuilder.Cookies);
      });
    }

    [Fact]
    public void CancellingTheDatabaseChoiceSkipsTheMetadataRequestAndAsksAgain()
    {
      Ui.Run(() =>
      {
        // The queued answer cancels the first database dialog, so only the second request for
        // entity names gets a database.
        var ui = new Ui().SignIn().Answer<SelectDatabaseForm>(f => f.DialogResult = DialogResult.Cancel).Database();
        ui.Sample(Title, "Open a new session", "Get the list of entities' names", "Get the list of entities' names");
        Assert.Empty(ui.Messages);
        // The first "Get the list of entities' names" sends no metadata request because the choice
        // was cancelled. The second one lists "notifications".
        Assert.DoesNotContain("metadata/entities", ui.Logs[1]);
        Assert.Contains("\"notifications\"", ui.Logs[2]);
      });
    }

    [Fact]
    public void AWrongPasswordIsRefusedAndAskedAgain()
    {
      Ui.Run(() =>
      {
        // The first sign-in answer gives a wrong password and the second the default one. The
        // session must still open, which the "sid=" cookie shows.
        var ui = new Ui().SignIn("admin", "wrong").SignIn();
        ui.Sample(Title, "Open a new session");
        Assert.Empty(ui.Messages);
        Assert.StartsWith("sid=", RequestBuilder.Cookies);
      });
    }

    [Fact]
    public void CancelOnThePasswordDialogShowsTheServersErrorAndOpensNoSession()
    {
      Ui.Run(() =>
      {
        // Taken before the sample so the test can show that the refused sign-in adds no session.
        var sessions = Ui.Server.Store.Sessions.Count;
        var ui = new Ui().CancelSignIn();
        ui.Sample(Title, "Open a new session");
        // The shown error is the WebException text with the status name in parentheses after it.
        // The log also holds the server's JSON body.
        Assert.Equal("Error: The remote server returned an error: (401) Unauthorized.(Unauthorized)", ui.Messages.Single());
        Assert.Contains("(401) Unauthorized.\r\nContent:\r\n{", ui.Logs[0]);
        Assert.Contains("\"Message\": \"Authentication required\"", ui.Logs[0]);
        Assert.Equal(sessions, Ui.Server.Store.Sessions.Count);
        Assert.Equal("", RequestBuilder.Cookies);
      });
    }

    [Fact]
    public void AddValidCodesGivesTheListedErrorAnswerAndThrowsOnOthers()
    {
      Ui.Run(() =>
      {
        using (var host = new StartForm())
        {
          host.Show();
          // Listing 404 as valid makes Send return a reader for the error answer instead of
          // throwing.
          var reader = RequestBuilder.Create("api/nothing").AddValidCodes(HttpStatusCode.NotFound).Send();
          Assert.Equal(HttpStatusCode.NotFound, reader.Response.StatusCode);
          Assert.Contains("Not found", reader.GetAsJson());
          // A code that is not listed makes Send throw, and the exception still carries the 404
          // response.
          var error = Assert.Throws<WebException>(() => RequestBuilder.Create("api/nothing").AddValidCodes(HttpStatusCode.BadRequest).Send());
          Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
        }
      });
    }

    [Fact]
    public void TheDatabaseListLeavesTheSystemDatabaseOutAndShowsStateBlockedAndCustomized()
    {
      Ui.Run(() =>
      {
        string[] items = null;
        DatabaseInfo chosen = null;
        // The answer copies the list box items as shown, then cancels, so SelectDatabase returns
        // null.
        var ui = new Ui().Answer<SelectDatabaseForm>(f =>
        {
          items = Ui.Control<ListBox>(f, "listBox1").Items.Cast<object>().Select(i => i.ToString()).ToArray();
          f.DialogResult = DialogResult.Cancel;
        });
        using (var host = new StartForm())
        {
          host.Show();
          ui.Drive(() => chosen = SelectDatabaseForm.SelectDatabase());
        }
        Assert.Null(chosen);
        // The system database is not listed. Demo shows the defaults, version 1.0 and solution
        // mask 1. Archive adds its state, Blocked, and Customized with its customization revision
        // 3.
        Assert.Equal(new[] { "Demo(1.0, Sln:1)", "Archive(0.9, Sln:1), Updating, Blocked, Customized(3)" }, items);
      });
    }
  }
}
